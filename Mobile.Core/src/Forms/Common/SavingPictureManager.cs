using System.Collections.Generic;
using System.IO;
using Mobile.Core.Utilities;

namespace Mobile.Core.Forms.Common
{
    /// <summary>
    /// Lets the editor drop the images it replaced only once the form is kept: a removed image is
    /// set aside, and RestoreImageFiles puts it back when the changes are discarded.
    /// </summary>
    public class SavingPictureManager
    {
        private const string SetAsideExtension = ".removed";

        private readonly IPathUtility pathUtility;
        private readonly List<string> setAside = new List<string>();

        public SavingPictureManager(IPathUtility pathUtility, CommonFormManagerFormData formData) => this.pathUtility = pathUtility;

        public void SafelyRemoveImageFile(string filePath)
        {
            if (!File.Exists(filePath))
                return;
            File.Move(filePath, filePath + SetAsideExtension, true);
            setAside.Add(filePath);
        }

        public void RestoreImageFiles()
        {
            foreach (var filePath in setAside)
                if (File.Exists(filePath + SetAsideExtension))
                    File.Move(filePath + SetAsideExtension, filePath, true);
            setAside.Clear();
        }

        /// <summary>
        /// Deletes the local copies of images that will not be sent after all.
        /// </summary>
        public void DeleteImageFilesNoMoreUploaded(List<FormImageUpload> imagesToUpload)
        {
            foreach (var upload in imagesToUpload)
                pathUtility.DeleteFile(pathUtility.GetAbsolutePath(DocumentPaths.LocalFormDatabasePath, upload.FileName));
        }
    }
}
