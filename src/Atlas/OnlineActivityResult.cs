using PelteMex.Services;
using System.Collections.Generic;

namespace PelteMex.Atlas
{
    /// <summary>
    /// Results returned from LoadOnline method.
    /// </summary>
    public class OnlineActivityResult
    {
        public List<Activity> Activities { get; set; }

        /// <summary>
        /// Names of the local activities that were deleted online and moved to the local root folder
        /// </summary>
        public List<string> FilesDeletedOnline { get; set; }
    }
}
