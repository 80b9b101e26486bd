/*
 * Fetches the folder list from the online folder service, passing the cancellation token and
 * online status through.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using PelteMex.AppManager;
using PelteMex.Services;

namespace PelteMex.Atlas
{
    internal class FolderList
    {
        public async Task<List<Folder>> LoadOnline(AppMngr appMngr, CancellationToken ct, ServicesStatus isOnline)
        {
            FolderService folderService = new FolderService(appMngr);

            return await folderService.GetFolders(ct, isOnline);
        }
    }
}
