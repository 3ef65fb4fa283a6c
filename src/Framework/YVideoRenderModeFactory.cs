/*
 * Maps each YVideoRenderMode value to a function that builds a new renderer, and fills that map
 * once in the static constructor. CreateRenderMode looks up the mode and calls its creator, so
 * each call returns a new instance and each YVideoPlayer Play gets its own renderer. A mode
 * missing from the map makes the dictionary indexer throw KeyNotFoundException.
 */
using System.Collections.Generic;

namespace Framework
{
    public class YVideoRenderModeFactory
    {
        private delegate IYVideoRenderMode RenderModeCreator();
        
        /// <summary>
        /// Holds four entries: Overlay, RenderTexture, SceneMovie and Material.
        /// </summary>
        private static Dictionary<YVideoRenderMode, RenderModeCreator> _mapType2creator;

        static YVideoRenderModeFactory()
        {
            _mapType2creator = new Dictionary<YVideoRenderMode, RenderModeCreator>();
            _mapType2creator.Add(YVideoRenderMode.Overlay, CreateOverlayMode);
            _mapType2creator.Add(YVideoRenderMode.RenderTexture, CreateRenderTextureMode);
            _mapType2creator.Add(YVideoRenderMode.SceneMovie, CreateSceneMovieMode);
            _mapType2creator.Add(YVideoRenderMode.Material, CreateMaterialMode);
        }

        public static IYVideoRenderMode CreateRenderMode(YVideoRenderMode renderMode)
        {
            var creator = _mapType2creator[renderMode];
            return creator();
        }

        private static IYVideoRenderMode CreateOverlayMode()
        {
            return new YVideoOverlayMode();
        }

        private static IYVideoRenderMode CreateSceneMovieMode()
        {
            return new YVideoSceneMovieMode();
        }

        private static IYVideoRenderMode CreateRenderTextureMode()
        {
            return new YVideoRenderTextureMode();
        }

        private static IYVideoRenderMode CreateMaterialMode()
        {
            return new YVideoMaterialMode();
        }
    }
}
