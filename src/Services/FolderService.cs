/*
 * Builds the user's folder list. It queries the online folder service unless the health check
 * reports the services as Unavailable, in which case it walks the local root directory tree. Local
 * folders get sequential IDs in depth-first order, each carrying its parent's ID and name.
 */
using System.IO;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using PelteMex.AppManager;

namespace PelteMex.Services
{

    public class FolderService
    {
        private HttpService httpService;
        private AppMngr _appMngr;
        public FolderService(AppMngr appMngr)
        {
            httpService = HttpService.Instance;
            _appMngr = appMngr;
        }

        public async Task<List<Folder>> GetFolders()
        {
            return await GetFolders(CancellationToken.None);
        }

        public async Task<List<Folder>> GetFolders(CancellationToken ct, ServicesStatus? onlineStatus = null)
        {
            var bmoHealthCheckService = BmoServiceHealthCheck.Instance;

            //Use passed in ServiceStatus if available to avoid unnecessarily round trip Online health check
            ServicesStatus isOnlineUserServicesUp = onlineStatus.GetValueOrDefault(bmoHealthCheckService.ServicesAreAvailable());

            return isOnlineUserServicesUp == ServicesStatus.Unavailable ? GetOfflineFolderList() : await GetOnlineFolderList(ct);
        }

        private async Task<List<Folder>> GetOnlineFolderList(CancellationToken ct)
        {
            try
            {
                int DefaultTimeout = 120000;
                bool refreshToken = true;
                FolderList folderList = await httpService.Get<FolderList>(
                    ServiceSettings.InstanceEndpointUrlFactory(InstanceEndpointUrlType.BmoFolderListUrl),
                    _appMngr,
                    ct,
                    DefaultTimeout,
                    refreshToken);

                return folderList.Folders;
            }
            catch (HttpServiceRetryException)
            {
                // Each retry exception starts another full request with the same token.
                return await GetOnlineFolderList(ct);
            }
        }

        public List<Folder> GetOfflineFolderList()
        {
            List<Folder> allDirsList = new List<Folder>();
            // The user ID is stored in shared settings before the root directory setting is read.
            ServiceSettings.BmoUserId = _appMngr.GetBmoUserID();

            long folderID = 0;
            allDirsList.AddRange(GetLocalFolders(ServiceSettings.BmoRootOnlineDirectory, ref folderID, null, null));
            return allDirsList;
        }

        private List<Folder> GetLocalFolders(string path, ref long folderID, long? parentFolderID, string parentFolderName)
        {
            // The counter is shared by ref across the recursion, giving pre-order IDs: root 0, its
            // first child 1, that child's child 2, the root's second child 3.
            long curFolderID = folderID++;
            // The root folder is named with the service's root value rather than its directory
            // name.
            string name = (path == ServiceSettings.BmoRootOnlineDirectory) ? ServiceSettings.BmoRootFolderServiceValue : new DirectoryInfo(path).Name;
            List<Folder> localDirsList = new List<Folder>();

            localDirsList.Add(new Folder() {
                ID = curFolderID,
                Name = name,
                ParentFolderID = parentFolderID,
                ParentFolderName = parentFolderName,
                FullPath = path
            });

            // GetDirectories does not guarantee an order, so the IDs can differ between runs.
            string[] subDirs = Directory.GetDirectories(path);
            foreach (var subDirPath in subDirs)
            {
                localDirsList.AddRange(GetLocalFolders(subDirPath, ref folderID, curFolderID, name));
            }
            return localDirsList;
        }
    }
}
