/*
 * Moves the transform's local x and y linearly between two serialized points by progress, without
 * clamping. A start of (0,0), an end of (10,4) and progress 0.5 give (5,2).
 */
using Framework;
using UnityEngine;

namespace Core
{
    public class Position2DProgress : MonoBehaviour
    {
        [SerializeField] private Vector2 _positionStart;
        [SerializeField] private Vector2 _positionEnd;

        private float _progress;

        public void SetProgress(float progress)
        {
            _progress = progress;

            var pos = Global.Vec2;
            pos.x = _positionStart.x + (_positionEnd.x - _positionStart.x) * _progress;
            pos.y = _positionStart.y + (_positionEnd.y - _positionStart.y) * _progress;
            TransformUtil.SetLocalPositionXY(transform, pos.x, pos.y);
        }
    }
}
