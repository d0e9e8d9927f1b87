namespace Veltenex.Mobile.Core.ViewModels.Order.Documents
{
    /// <summary>
    /// Edits either a newly attached file or an existing order attachment. Param.IsNewFile picks
    /// which path loads, validates and saves.
    /// </summary>
    public class OrderEditDocumentViewModel : SMBasePageViewModel, IPageParameter<OrderDocumentEditParameter>
    {
        /// <summary>
        /// Indexed by the dropdown's CurrentSelection, so it must keep the same order as the
        /// descriptions passed to DocumentTypesDropdown.
        /// </summary>
        private DocumentType[] DocumentTypes;
        /// <summary>
        /// Stays null until loading finishes, which turns off uniqueness checks while the initial
        /// FileName is assigned. Names are held without extension.
        /// </summary>
        private string[]? FileNamesToCompareWith;
        /// <summary>
        /// Set only for a new file that fails the upload check. While true, name validation returns
        /// early so the upload error stays visible.
        /// </summary>
        private bool HasInitialValidationError;
        private string? fileName;
        private string? originalFileName;
        private Entities.System? newLinkedSystem;

        /// <summary>
        ///     Current document model
        /// </summary>
        DocumentInfo? CurrentDocument { get; set; }

        /// <summary>
        ///     Save changes button
        /// </summary>
        public IAsyncRelayCommand SaveButtonCommand { get; }
        

        #region Injects

        /// <summary>
        ///     DocumentsFacade DocumentsFacade
        /// </summary>
        [Inject]
        public IDocumentsFacade DocumentsFacade { get; set; }

        /// <summary>
        ///     Dialog
        /// </summary>
        [Inject]
        public IDialog Dialog { get; set; }

        /// <summary>
        ///     Systems manager
        /// </summary>
        [Inject]
        public ISystemsManager SystemsManager { get; set; }

        #endregion

        public OrderEditDocumentViewModel()
        {
            SaveButtonCommand = new AsyncRelayCommand(SaveChangesAsync, CanSaveChanges);

            DocumentTypesDropdown = new DropdownItemsCollection();

            //This has to be subscribed here and not in navigation
            BusManager.Subscribe<OrderDocumentSystemLinkedMessage>(this, LinkSystem);
            
            // Remove is available only while a system is linked, and browsing only while none is
            // linked.
            RemoveSystemCommand = new RelayCommand(UnlinkSystem, () => IsSystemLinked);
            
            ViewSystemsCommand = new RelayCommand(OpenSystemsList, () => !IsSystemLinked);
        }

        #region Linked system

        /// <summary>
        ///     Title for the button that navigates to the linked systems list
        /// </summary>
        public string ViewSystemsButtonText => AppStrings.DocumentLinkViewSystems;

        /// <summary>
        ///     Title that shows that the system was linked
        /// </summary>
        public string SystemLinkedTitle => AppStrings.SystemLinked;

        /// <summary>
        ///     Button title for removing the system
        /// </summary>
        public string RemoveSystemButtonText => AppStrings.DocumentRemoveSystem;


        /// <summary>
        /// Action to navigate to the systems list and select a system
        /// </summary>
        public IRelayCommand ViewSystemsCommand { get; }

        /// <summary>
        /// Action to unlink the selected system
        /// </summary>
        public IRelayCommand RemoveSystemCommand { get; }
        
        /// <summary>
        ///     Indicates whether a system is linked. If yes, show UI to remove it
        /// </summary>
        public bool IsSystemLinked { get; private set; }
        
        /// <summary>
        /// Always assign through this property so that IsSystemLinked, the description, save
        /// availability and the remove command stay consistent.
        /// </summary>
        private Entities.System? NewLinkedSystem
        {
            get => newLinkedSystem;
            set
            {
                newLinkedSystem = value;
                IsSystemLinked = newLinkedSystem != null;
                LinkedSystemDescription = newLinkedSystem == null ? string.Empty : newLinkedSystem.GetSystemTitle();
                OnPropertyChanged(nameof(LinkedSystemDescription));
                OnPropertyChanged(nameof(IsSystemLinked));
                SaveButtonCommand.NotifyCanExecuteChanged();
                RemoveSystemCommand.NotifyCanExecuteChanged();
                ViewSystemsCommand.NotifyCanExecuteChanged();
            }
        }

        public string LinkedSystemDescription { get; private set; }

        #endregion


        #region Strings

        /// <summary>
        ///     Title
        /// </summary>
        public string Title => AppStrings.EditAttachment;

        /// <summary>
        ///     FileName title
        /// </summary>
        public string FileNameTitle => AppStrings.FileNameTitle;

        /// <summary>
        ///     DocumentType title
        /// </summary>
        public string DocumentTypeTitle => AppStrings.DocumentType;
        
        /// <summary>
        /// The system title
        /// </summary>
        public string LinkSystemTitle => AppStrings.DocumentLinkSystemTitle;
        
        /// <summary>
        /// Link system description
        /// </summary>
        public string LinkSystemDescription => AppStrings.DocumentLinkSystemDescription;


        /// <summary>
        ///     Document media type
        /// </summary>
        public CoreMediaDocumentType Type { get; private set; }

        public string FileLocalPath { get; private set; }

        #endregion

        #region Model initialization

        /// <summary>
        /// Must be set before InitializeAsync. IsNewFile decides whether NewFileLocalPath or
        /// FileName is read.
        /// </summary>
        public OrderDocumentEditParameter Param { get; set; }

        public DropdownItemsCollection DocumentTypesDropdown { get; }

        /// <summary>
        ///     FileName
        /// </summary>
        public string? FileName
        {
            get => fileName;
            set
            {
                if (SetProperty(ref fileName, value))
                {
                    ValidateFileName(fileName);
                    SaveButtonCommand.NotifyCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Set directly by validation, so every change has to raise OnPropertyChanged by hand.
        /// </summary>
        public bool HasError { get; private set; }

        public string? ErrorText { get; private set; }

        #endregion

        #region Save

        /// <summary>
        ///     Save button title
        /// </summary>
        public string SaveButtonTitle => Param?.IsNewFile ?? false ? AppStrings.AttachFile : AppStrings.SaveChanges;

        #endregion
        
        /// <summary>
        ///     Initializes the ViewModel asynchronously.<br />
        ///     <see cref="BaseViewModel.LoadDataCommand" /> is not executed automatically.<br />
        ///     You may add actions instead. Otherwise, override to load data instead.
        /// </summary>
        /// <returns></returns>
        public override async Task InitializeAsync()
        {
            await base.InitializeAsync();

            await LoadDataCommand.ExecuteAsync(null);
        }

        /// <summary>
        ///     Loads the data when the initialization succeeds
        /// </summary>
        /// <returns></returns>
        protected override async Task LoadDataAsync(CancellationToken cancellationToken)
        {
            await base.LoadDataAsync(cancellationToken);

            // The order here defines the dropdown indexes that GetSelectedType relies on.
            DocumentTypes = (await DocumentsFacade.GetDocumentTypes(Param.OrderId)).ToArray();

            string[] types = DocumentTypes.Select(el => el.DocDesc).ToArray();

            if (Param.IsNewFile)
            {
                InitWithNewFile(types);
            }
            else
            {
                await InitWithExistingFile(types);
            }

            // Must run after the init step, because existing files need CurrentDocument to exclude
            // their own name.
            FileNamesToCompareWith = await GetFileNamesToCompareWith();

            // The init step sets private-setter properties that raise no change notification
            // themselves.
            OnPropertyChanged(nameof(Type));
            OnPropertyChanged(nameof(FileName));
            OnPropertyChanged(nameof(FileLocalPath));
            OnPropertyChanged(nameof(ErrorText));
            OnPropertyChanged(nameof(HasError));
            OnPropertyChanged(nameof(DocumentTypesDropdown));

            // This is the first full validation, now that the comparison list exists.
            ValidateFileName(FileName);

            SaveButtonCommand.NotifyCanExecuteChanged();
        }

        private async Task<string[]> GetFileNamesToCompareWith()
        {
            var documents = await DocumentsFacade.GetOrderDocuments(Param.OrderId);

            if (!Param.IsNewFile)
            {
                // Excludes the edited document itself, so keeping its current name is not reported
                // as a duplicate.
                documents = documents.Where(el => el.Name != CurrentDocument.Name);
            }

            // Extensions are stripped because FileName has none. For example, "Report.pdf" becomes
            // "Report", and a typed "report" then clashes, since matching ignores case.
            return documents.Select(el => Path.GetFileNameWithoutExtension(el.Name)).ToArray();
        }

        /// <summary>
        ///     Populates the model with new file data
        /// </summary>
        /// <param name="types"></param>
        private void InitWithNewFile(string[] types)
        {
            // Init document & file type
            Type = Path.GetExtension(Param.NewFileLocalPath).GetFileDocumentTypeByExtension(out _);

            FileName = Path.GetFileNameWithoutExtension(Param.NewFileLocalPath);

            FileLocalPath = Param.NewFileLocalPath;

            // A failed check here makes the error sticky for this screen, because name validation
            // skips while HasInitialValidationError is true.
            HasInitialValidationError = !DocumentsFacade.CheckIfFileCanBeUploaded(Param.NewFileLocalPath, out var errorMessage);

            HasError = HasInitialValidationError;

            ErrorText = errorMessage;

            DocumentTypesDropdown.ReplaceWith(types);
            
            // -1 means no type is selected, and GetSelectedType returns null for it.
            DocumentTypesDropdown.CurrentSelection = -1;
            // Subscribed only after the initial selection, so initialising does not prepend a type
            // prefix to the name.
            DocumentTypesDropdown.CurrentSelectionChanged += OnDocumentTypesDropdownOnCurrentSelectionChanged;
            
            NewLinkedSystem = null;
        }


        /// <summary>
        ///     Populates the screen model with existing file data
        /// </summary>
        /// <param name="types"></param>
        private async Task InitWithExistingFile(string[] types)
        {
            // Init document & file type
            CurrentDocument = await DocumentsFacade.GetOrderDocument(Param.OrderId, Param.FileName);

            Type = CurrentDocument.Extension.GetFileDocumentTypeByExtension(out _);

            originalFileName = Path.GetFileNameWithoutExtension(CurrentDocument.Name);

            FileName = originalFileName;

            FileLocalPath = CurrentDocument.LocalFilePath;

            HasError = false;
            ErrorText = null;

            // As for new files, the handler is attached after the stored type is selected so the
            // name is not prefixed again.
            DocumentTypesDropdown.TryInitWithSelectedValue(types, CurrentDocument.Type?.DocDesc);
            
            DocumentTypesDropdown.CurrentSelectionChanged += OnDocumentTypesDropdownOnCurrentSelectionChanged;
            
            // Sublink holds the linked system id. If that system is not among the order's systems,
            // the screen shows no link, and this then counts as a change.
            var system = await TryGetSystem(CurrentDocument.LinkedSystem?.Sublink);
            
            NewLinkedSystem = system;
        }

        #region Back nav bar button

        /// <summary>
        ///     This can be overriden to handle back button click
        /// </summary>
        /// <remarks>
        ///     This one has to be overriden to call base.GoBack() after the dialog is confirmed
        /// </remarks>
        protected override void GoBack()
        {
            // Only warn if there the file name is different from the original one.
            if (HasUnsavedChanges())
            {
                // Confirming leaves the screen, and for a new file it first discards the attached
                // file. Cancelling stays on the screen.
                Dialog.WithDestructiveAction(AppStrings.UnsavedChanges, AppStrings.LeaveMessage,
                    async () =>
                    {
                        if (Param.IsNewFile)
                        {
                            // Cleanup newly attached file
                            await DocumentsFacade.CleanupAfterCancelledUpload();
                        }

                        base.GoBack();
                    },
                    () => Task.CompletedTask,
                    AppStrings.Leave,
                    AppStrings.CancelButtonTitle);
                // Navigation happens only from the dialog's confirm action.
                return;
            }

            base.GoBack();
        }

        #endregion

        #region Saving & validation

        /// <summary>
        ///     Validates whether the new or changed document can be saved
        /// </summary>
        /// <returns></returns>
        /// <remarks>
        ///     This checks that
        ///     1) the filename has not duplicate in the list
        ///     2) the filename name is not empty
        ///     3) the filename is different than the name of the current document if changed OR the type has been changed OR
        ///     the linked system has been changed
        /// </remarks>
        private bool CanSaveChanges()
        {
            // For new files we have additional validation error that can change due to dialog messages after click back button -
            // from document too big to no internet etc.
            if (Param.IsNewFile)
            {
                // For a new file, attaching is itself the change, so only errors and an empty name
                // block saving.
                return !HasError && !string.IsNullOrWhiteSpace(FileName);
            }

            // Don't show save button when
            // name has unresolved issues
            // or file name is empty
            if (HasError || string.IsNullOrWhiteSpace(FileName))
            {
                return false;
            }

            // Don't show save button when
            // file name is not different from the original one -
            // and the document type has not been changed since the view is initialized
            // and the linked system has not been changed since the screen was initialized
            if (!(FileName != originalFileName)
                && GetSelectedType()?.Id == CurrentDocument?.Type?.Id
                && (CurrentDocument?.LinkedSystem == null && NewLinkedSystem == null ||
                    CurrentDocument?.LinkedSystem != null &&
                    NewLinkedSystem != null &&
                    CurrentDocument?.LinkedSystem.Sublink == NewLinkedSystem.Id))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        ///     This checks if there are changes meant for saving
        /// </summary>
        /// <returns></returns>
        private bool HasUnsavedChanges()
        {
            if (Param.IsNewFile)
            {
                // A new file always warns, because leaving discards the attachment.
                return true;
            }

            // For existing files show message when there are changes
            // either in filename, type or linked system
            if (FileName != originalFileName || GetSelectedType()?.Id != CurrentDocument?.Type?.Id ||
                CurrentDocument?.LinkedSystem != null &&
                NewLinkedSystem != null &&
                CurrentDocument?.LinkedSystem.Sublink != NewLinkedSystem.Id || CurrentDocument?.LinkedSystem != null &&
                NewLinkedSystem == null || CurrentDocument?.LinkedSystem == null &&
                NewLinkedSystem != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        ///     The selected document type
        /// </summary>
        /// <returns></returns>
        private DocumentType? GetSelectedType()
        {
            var index = DocumentTypesDropdown.CurrentSelection;

            if (index == -1)
            {
                return null;
            }

            // An out-of-range index is treated like no selection.
            if (index >= 0 && index < DocumentTypes.Length)
            {
                return DocumentTypes[index];
            }

            return null;
        }

        /// <summary>
        ///     This is separate in case if we need "SaveAsNewDocument" in the future
        /// </summary>
        /// <returns></returns>
        private async Task SaveChangesAsync()
        {
            // Both paths end with base.GoBack, which skips the unsaved-changes prompt in the
            // override.
            if (Param.IsNewFile)
            {
                await SaveNewDocument();
            }
            else
            {
                await SaveChangesToExistingDocument();
            }

            // Go back here after "save"
            base.GoBack();
        }

        /// <summary>
        ///     Saves changes to existing attachments, such as attachment name
        /// </summary>
        /// <returns></returns>
        private async Task SaveChangesToExistingDocument()
        {
            // the path with the original extension
            var previousName = Param.FileName;

            // Replace file name but preserve the original extension 
            var newFileName = FileName + Path.GetExtension(previousName);

            // The stored extension is kept. For example, FileName "Invoice" with Param.FileName
            // "scan.pdf" gives "Invoice.pdf". The type may be null when nothing is selected.
            var type = GetSelectedType();

            var systemId = NewLinkedSystem?.Id;


            // Stays null when the link is unchanged. Otherwise the existing Doclink is reused or a
            // new one is created, and a null SystemId means unlink.
            LinkedSystemParameter? param = null;

            if (systemId != CurrentDocument.LinkedSystem?.Sublink)
            {
                param = new LinkedSystemParameter
                {
                    Doclink = CurrentDocument.LinkedSystem?.Doclink ?? Guid.NewGuid(),
                    SystemId = systemId
                };
            }

            await DocumentsFacade.UpdateExistingDocument(Param.OrderId, CurrentDocument, newFileName, type, param);
        }

        /// <summary>
        ///     Saves new document if a new file being uploaded
        /// </summary>
        /// <returns></returns>
        private async Task SaveNewDocument()
        {
            // the path with the original extension
            var previousName = Param.NewFileLocalPath;

            // Replace file name but preserve the original extension 
            var newFileName = FileName + Path.GetExtension(previousName);

            // Same extension rule as for existing files: the name comes from FileName, the
            // extension from the local path.
            var type = GetSelectedType();

            var systemId = NewLinkedSystem?.Id;

            await DocumentsFacade.SaveNewDocument(Param.OrderId, previousName, newFileName, type, systemId);
        }

        private void OnDocumentTypesDropdownOnCurrentSelectionChanged()
        {
            // Matched by description, so if two types share a DocDesc the first one wins.
            var newType = DocumentTypes.FirstOrDefault(el => el.DocDesc == DocumentTypesDropdown.SelectedOption);

            if (newType != null)
            {
                // If there is an existing prefix - replace it.
                if (!TryReplacePrefix(newType))
                {
                    // No known prefix is present, so one is prepended. For example, "INV_" +
                    // "scan" gives "INV_scan". The FileName setter then revalidates.
                    FileName = newType.FileNamePrefix + FileName;
                }
            }

            SaveButtonCommand.NotifyCanExecuteChanged();
        }

        private bool TryReplacePrefix(DocumentType newType)
        {
            var newPrefix = newType.FileNamePrefix;

            // The first type in DocumentTypes order whose prefix starts the name wins. Empty
            // prefixes are skipped because every string starts with "".
            foreach (var type in DocumentTypes)
            {
                var prefix = type.FileNamePrefix;

                if (prefix != string.Empty && FileName.StartsWith(prefix, StringComparison.InvariantCulture))
                {
                    // Only the first occurrence is replaced. For example, "INV_scan" becomes
                    // "QT_scan", and an empty new prefix simply removes the old one.
                    FileName = FileName.ReplaceFirst(prefix, newPrefix);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        ///     Validates whether the filename is unique or not
        /// </summary>
        /// <returns></returns>
        private void ValidateFileName(string? newName)
        {
            if (HasInitialValidationError)
            {
                return;
            }

            // Returns early during loading. LoadDataAsync validates again once the list is filled.
            if (FileNamesToCompareWith == null)
            {
                return;
            }

            // Comparison ignores case. A duplicate is reported instead of the compliance message.
            if (FileNamesToCompareWith.Any(el => el.Equals(newName, StringComparison.InvariantCultureIgnoreCase)))
            {
                HasError = true;
                ErrorText = AppStrings.FileNameIsNotUniqueMessage;
                OnPropertyChanged(nameof(ErrorText));
                OnPropertyChanged(nameof(HasError));
                return;
            }

            ValidateNameCompliance(newName);
        }

        /// <summary>
        ///     Validate whether file name is compliant
        /// </summary>
        /// <param name="newName"></param>
        private void ValidateNameCompliance(string? newName)
        {
            if (HasInitialValidationError)
            {
                return;
            }

            // Whitespace-only names count as invalid. On success ErrorText becomes empty, not
            // null.
            if (string.IsNullOrWhiteSpace(newName) || !newName.IsValidFileName())
            {
                HasError = true;
                ErrorText = AppStrings.FileNameValidationMessage;
            }
            else
            {
                HasError = false;
                ErrorText = string.Empty;
            }

            OnPropertyChanged(nameof(ErrorText));
            OnPropertyChanged(nameof(HasError));
        }

        /// <summary>
        /// Tries to link a system by its id
        /// </summary>
        /// <param name="obj"></param>
        private async void LinkSystem(OrderDocumentSystemLinkedMessage obj)
        {
            var systemId = obj.SystemId;

            // Empty ids and systems not found on the order are ignored, and any current link is
            // kept.
            if (systemId == Guid.Empty)
            {
                return;
            }

            var system = await TryGetSystem(systemId);

            if (system == null)
            {
                return;
            }

            NewLinkedSystem = system;
        }

        /// <summary>
        /// Get system by id or null
        /// </summary>
        /// <param name="systemId"></param>
        /// <returns></returns>
        private async Task<Entities.System?> TryGetSystem(Guid? systemId)
        {
            if(systemId == null)
            {
                return null;
            }

            var systems = await SystemsManager.GetOrderSystems(Param.OrderId);

            // A null systems result is treated like "not found".
            var system = systems?.FirstOrDefault(s => s.Id == systemId);

            return system;
        }

        /// <summary>
        /// Unlink the current system. Rest the relevant parameters
        /// </summary>
        private void UnlinkSystem()
        {
            NewLinkedSystem = null;
        }

        /// <summary>
        /// Navigates to the systems list
        /// </summary>
        private void OpenSystemsList()
        {
            // The chosen system comes back through OrderDocumentSystemLinkedMessage, which is
            // handled by LinkSystem.
            NavigateTo(Param.OrderId, NavigationRoutes.OrderDocumentSystemsList);
        }

        #endregion
    }
}
