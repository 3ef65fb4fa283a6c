/*
 * Sets a uniform x/y scale from progress using serialized linear sections, with z kept at 1. The
 * first section whose half-open range holds the progress wins. When no section matches, the scale
 * is 1.
 */
using System;
using Framework;
using UnityEngine;

namespace Core
{
    [Serializable]
    public class SectionScaleArgs
    {
        public float progressStart;
        public float progressEnd;
        public float scaleStart;
        public float scaleEnd;
    }

    public class SectionalLinearScaler : MonoBehaviour
    {
        [SerializeField] private SectionScaleArgs[] _scaleArgses;

        private float _progress;

        public void SetProgress(float progress)
        {
            var scale = 1f;
            _progress = progress;

            for (var i = 0; i < _scaleArgses.Length; i++)
            {
                var args = _scaleArgses[i];
                if (_progress >= args.progressStart && _progress < args.progressEnd)
                {
                    // For a section covering 0 to 0.5 with scales 1 to 2, progress 0.25 gives 1 +
                    // 1 × 0.25 / 0.5 = 1.5.
                    scale = args.scaleStart + (args.scaleEnd - args.scaleStart) *
                        (_progress - args.progressStart) / (args.progressEnd - args.progressStart);
                    break;
                }
            }

            var vec = Global.Vec3;
            vec.x = scale;
            vec.y = scale;
            vec.z = 1f;
            transform.localScale = vec;
        }
    }
}
