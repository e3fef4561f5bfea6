/*
 * Declares what a cloud save service offers CloudManager: set-up with the manager,
 * reinitialisation and file updates that report back through a bool callback, saving and loading
 * files by name, and availability and document-state queries.
 */
namespace Drarorel.ClientSDK.Cloud
{
    using System;

    /// <summary>
    /// A cloud save service behind <see cref="CloudManager"/>.
    /// </summary>
    public interface IProvider
    {
        void Init(CloudManager manager);

        void Reinit(Action<bool> finished);

        void Done();

        void SaveFileToCloud(string fileName, string content);

        void LoadFileFromCloud(string fileName);

        string GetCloudDocumentsUrl();

        bool CheckCloudAvailability();

        CloudManager.CloudDocumentState GetDocumentState(string fileName);

        void UpdateFiles(Action<bool> finished);
    }
}
