/*
 * Loads the asset path, dependency and addon package tables from Res/ and decodes each into its
 * data object. Once every callback has run, it hands all three to
 * ResManager.ResetAssetBundleSetting. The three loads may finish in any order, so a counter
 * starting at 3 gates the final step.
 */
using Framework;

namespace ResUpdate
{
    public class InitResManagerCommand : Command
    {
        private int _semaphore;
        private string _urlAssetData;
        private string _urlDependenciesData;
        private string _urlAddonPackageData;
        private ResAssetPathData _assetData;
        private ResDependenciesData _dependenciesData;
        private AddonPackagesData _addonPackagesData;

        public InitResManagerCommand()
            : base()
        {
        }

        protected override void StartCommand()
        {
            // Must equal the number of loads issued below, because each callback decrements it
            // exactly once.
            _semaphore = 3;
            _urlAssetData = FileUtil.GetFileUrl("Res/assetPathData.txt");
            _urlDependenciesData = FileUtil.GetFileUrl("Res/dependenciesData.txt");
            _urlAddonPackageData = FileUtil.GetFileUrl("Res/addonPackageData.txt");
            ResManager.instance.Load(_urlAssetData, ResLoadType.WWW, OnAssetDataLoaded);
            ResManager.instance.Load(_urlDependenciesData, ResLoadType.WWW, OnDependenciesDataLoaded);
            ResManager.instance.Load(_urlAddonPackageData, ResLoadType.WWW, OnAddonPackageDataLoaded);
        }

        private void OnAssetDataLoaded(YResource resource)
        {
            _assetData = new ResAssetPathData();
            _assetData.Decode(resource.GetText());
            CheckComplete();
        }

        private void OnDependenciesDataLoaded(YResource resource)
        {
            _dependenciesData = new ResDependenciesData();
            _dependenciesData.Decode(resource.GetText());
            CheckComplete();
        }

        private void OnAddonPackageDataLoaded(YResource resource)
        {
            _addonPackagesData = new AddonPackagesData();
            _addonPackagesData.Decode(resource.GetText());
            CheckComplete();
        }

        private void CheckComplete()
        {
            --_semaphore;
            if (_semaphore <= 0)
            {
                // Reached only after the last decode, so all three tables are filled here. The
                // command completes right after ResManager is configured with them.
                ResManager.instance.ResetAssetBundleSetting(_dependenciesData, _assetData, _addonPackagesData);
                OnCompleted(Status.Success);
            }
        }
    }
}
