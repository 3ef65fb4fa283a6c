/*
 * Drives one asynchronous load of a YResource and keeps a reference on it for the loader's
 * lifetime. StartLoad sets isLoading and hands off to the subclass hook. The subclass reports
 * through OnLoadSuccess or OnLoadFail, which store the result on the resource, clear isLoading and
 * raise completeEvent. Dispose releases the reference and drops all listeners.
 */
using System;
using UnityEngine;

namespace Framework
{
    public abstract class ResLoader : IDisposable, IResLoaderProgress
    {
        public ResLoader(YResource resource, ResLoadPriority priority)
        {
            this.resource = resource;
            this.priority = priority;
            this.isLoading = false;

            // This Retain is balanced only by the Release in Dispose, so a loader that is never
            // disposed keeps the resource held.
            this.resource.Retain();
        }

        public event Action<ResLoader> completeEvent;

        public YResource resource { get; private set; }
        public ResLoadPriority priority { get; private set; }
        public bool isLoading { get; private set; }

        public void StartLoad() {
            isLoading = true;

            CustomStartLoad();
        }

        public void CancelLoad() {
            // Cancelling clears the flag but does not raise completeEvent.
            isLoading = false;
            CustomCancelLoad();
        }

        public abstract void GetProgress(out int current, out int total);

        public virtual void Dispose()
        {
            resource.Release();
            resource = null;

            completeEvent = null;
        }

        protected void OnLoadSuccess(UnityEngine.Object asset)
        {
            // After Dispose, resource is null, so a result that arrives late is dropped and no
            // listener is called.
            if (resource != null)
            {
                resource.SetAsset(asset);
                OnLoadCompleted();
            }
        }

        protected void OnLoadSuccess(byte[] bytes)
        {
            if (resource != null)
            {
                resource.SetBytes(bytes);
                OnLoadCompleted();
            }
        }

        protected void OnLoadSuccess(string text)
        {
            if (resource != null)
            {
                resource.SetText(text);
                OnLoadCompleted();
            }
        }

        protected void OnLoadFail(string error)
        {
            if (resource != null)
            {
                resource.SetError(error);
                OnLoadCompleted();
            }
        }

        private void OnLoadCompleted() {
            // The flag is cleared before the event fires, so listeners see the loader as idle.
            isLoading = false;

            if (completeEvent != null)
                completeEvent(this);
        }

        protected abstract void CustomStartLoad();
        protected abstract void CustomCancelLoad();
    }
}
