/*
 * Stands as the progress handle for a URL, forwarding to the attached loader and reporting 0 of 1
 * while none is attached, so callers can keep it before a loader exists and after it is detached.
 */
namespace Framework
{
	public class ResLoaderProgressProxy : IResLoaderProgress
	{
		private ResLoader _resLoader;

		public ResLoaderProgressProxy()
		{
		}

		public void SetLoader(ResLoader resLoader)
		{
			_resLoader = resLoader;
		}

		public void GetProgress(out int current, out int total)
		{
			if (_resLoader == null)
			{
				current = 0;
				total = 1;
			}
			else
			{
				_resLoader.GetProgress(out current, out total);
			}
		}
	}
}
