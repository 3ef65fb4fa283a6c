using Framework;

namespace ResUpdate
{
    public class InitResManagerCommand : Command
    {
        private int _semaphore;
        private string _urlAssetData;
        private string _urlDependenciesData;
        private string _urlAddonPackageData;
        private Framework.ResAssetPathData _assetData;
        private Framework.ResDependenciesData _dependenciesData;
        private Framework.AddonPackagesData _addonPackagesData;

        public InitResManagerCommand()
            : base()
        {
        }

        protected override void StartCommand()
        {
            _semaphore = 3;
            _urlAssetData = Framework.FileUtil.GetFileUrl("Res/assetPathData.txt");
            _urlDependenciesData = Framework.FileUtil.GetFileUrl("Res/dependenciesData.txt");
            _urlAddonPackageData = Framework.FileUtil.GetFileUrl("Res/addonPackageData.txt");
            ResManager.instance.Load(_urlAssetData, ResLoadType.WWW, OnAssetDataLoaded);
            ResManager.instance.Load(_urlDependenciesData, ResLoadType.WWW, OnDependenciesDataLoaded);
            ResManager.instance.Load(_urlAddonPackageData, ResLoadType.WWW, OnAddonPackageDataLoaded);
        }

        private void OnAssetDataLoaded(Framework.YResource resource)
        {
            _assetData = new Framework.ResAssetPathData();
            _assetData.Decode(resource.GetText());
            CheckComplete();
        }

        private void OnDependenciesDataLoaded(Framework.YResource resource)
        {
            _dependenciesData = new Framework.ResDependenciesData();
            _dependenciesData.Decode(resource.GetText());
            CheckComplete();
        }

        private void OnAddonPackageDataLoaded(Framework.YResource resource)
        {
            _addonPackagesData = new Framework.AddonPackagesData();
            _addonPackagesData.Decode(resource.GetText());
            CheckComplete();
        }

        private void CheckComplete()
        {
            --_semaphore;
            if (_semaphore <= 0)
            {
                ResManager.instance.ResetAssetBundleSetting(_dependenciesData, _assetData, _addonPackagesData);
                OnCompleted(Status.Success);
            }
        }
    }
}
