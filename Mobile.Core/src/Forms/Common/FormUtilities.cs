/*
 * Translates form statuses between the enum, its integer value and its string name, and answers
 * status-based questions about whether a form may be interacted with or deleted. Other helpers
 * derive a display form name from a draft name, pick and prune the folder of flattened PDFs,
 * normalize a date format string, and build the sorted category list for a template picker. Every
 * method is static and keeps no state. Unknown status inputs fall back to Draft, so conversions
 * between int, enum and string return a value instead of failing.
 */
using Mobile.Core.Forms.Common;
using static Mobile.Core.Forms.Common.PDFBase;
using Mobile.Core.Utilities;
using NaturalSort.Extension;

namespace Mobile.Core.Forms.Common;

public static class FormUtilities
{
    /// <summary>
    /// Convert form status to its coinciding string value
    /// </summary>
    public static string ConvertStatus(FormStatus formStatus)
    {
        // Any enum value without a case, such as an undefined integer that was cast to FormStatus,
        // maps to "Draft" rather than throwing.
        switch (formStatus)
        {
            case FormStatus.Draft:
                return "Draft";
            case FormStatus.InProgress:
                return "InProgress";
            case FormStatus.OutForSignature:
                return "OutForSignature";
            case FormStatus.Signed:
                return "Signed";
            case FormStatus.Complete:
                return "Complete";
            case FormStatus.Canceled:
                return "Canceled";
            case FormStatus.Declined:
                return "Declined";
            default:
                return "Draft";
        }
    }
        
    /// <summary>
    /// Convert string status to its enum value
    /// </summary>
    public static FormStatus ConvertStatus(string formStatus)
    {
        // Matching is exact and case-sensitive, so "draft" or null fall through to the default and
        // become FormStatus.Draft.
        switch (formStatus)
        {
            case "Draft":
                return FormStatus.Draft;
            case "InProgress":
                return FormStatus.InProgress;
            case "OutForSignature":
                return FormStatus.OutForSignature;
            case "Signed":
                return FormStatus.Signed;
            case "Complete":
                return FormStatus.Complete;
            case "Canceled":
                return FormStatus.Canceled;
            case "Declined":
                return FormStatus.Declined;
            default:
                return FormStatus.Draft;
        }
    }

    public static FormStatus ConvertIntToEnumStatus(int formStatus)
    {
        // IsDefined stops arbitrary integers from being cast straight to the enum; a stored value
        // that is not one of the enum's values returns Draft instead of an out-of-range enum.
        if (Enum.IsDefined(typeof(FormStatus), formStatus))
            return (FormStatus)formStatus;

        return FormStatus.Draft;
    }

    public static string ConvertFromIntToStringStatus(int formStatus)
    {
        // Chains the integer check with the enum-to-string mapping, so an undefined integer yields
        // "Draft".
        return ConvertStatus(ConvertIntToEnumStatus(formStatus));
    }

    /// <summary>
    /// Get string path only containing the flatten pdf
    /// </summary>
    public static string GetPdfFlattenPath(IPathUtility pathUtility, FlattenType flattenType, string fileName)
    {
        // Flatten types other than None and Interactive keep this default folder.
        DocumentPaths documentPath = DocumentPaths.FormFlattenPDFFolder;
        
        if(flattenType == FlattenType.None)
        {
            documentPath = DocumentPaths.FormFlattenPDFFolder;
        }
        else if(flattenType == FlattenType.Interactive)
        {
            documentPath = DocumentPaths.FormFlattenPDFInteractiveFolder;
        }
        
        string formFlattenPDFFilePath = pathUtility.GetAbsolutePath(documentPath, fileName);

        // Pruning only runs when the requested file is missing, so a call for an existing file
        // never deletes anything.
        if (!pathUtility.FileExists(formFlattenPDFFilePath))
        {
            var files = pathUtility.GetFilesInDirectory(pathUtility.GetPath(documentPath)).ToList();

            // Keeps the 15 most recently modified files: with 18 files present, sorting newest
            // first leaves indexes 15 to 17, the three oldest, to be deleted.
            if(files.Count > 15)
            {
                //Get all files by last modified date
                files = files.OrderByDescending(f => pathUtility.GetFileLastModifiedDate(f)).ToList();

                /*delete all files after the most recent 15 files*/
                for (int i = 0; i < files.Count; i++)
                {
                    if(i >= 15)
                    {
                        pathUtility.DeleteFile(files[i]);
                    }
                }
            }
        }

        // The path is returned whether or not a file exists at it.
        return formFlattenPDFFilePath;
    }
    
    /// <summary>
    /// Strips the suffix that starts at the last '(' of a draft name, unless the template name has
    /// its last '(' at the same index, which marks the parenthesis as part of the name. For
    /// example, draft "Site (A) (2)" with template "Site (A)" has its last '(' at index 9 against
    /// 5, so it returns "Site (A) " with the trailing space kept. Draft "Site (A)" with the same
    /// template is returned unchanged.
    /// </summary>
    public static string ExtractFormName(string formDraftName, string templateName = "")
        {
            if (formDraftName == null)
            {
                throw new ArgumentNullException(nameof(formDraftName));
            }

            // Find the last occurrence of the '(' character in the formDraftName
            int lastOpenParenIndex = formDraftName.LastIndexOf('(');

            // Check if '(' is found
            if (lastOpenParenIndex != -1)
            {
                // Check if the '(' is part of the formName
                var lastOpenParenIndexTemplateName = string.IsNullOrEmpty(templateName) ? -1 : templateName.LastIndexOf('(');
                if(lastOpenParenIndexTemplateName == -1 || lastOpenParenIndexTemplateName != lastOpenParenIndex)
                {
                    // Remove everything from the last '(' to the end of formDraftName
                    formDraftName = formDraftName.Remove(lastOpenParenIndex, formDraftName.Length - lastOpenParenIndex);
                }
            }
            
            return formDraftName;
        }

        /// <summary>
        /// Status is stored as an int here, so it is compared to the cast enum value; a signed form
        /// stays interactive when AreThereDeskFields returns true.
        /// </summary>
        public static bool IsSignedFormInteractionDisabled(CommonFormManagerFormData formManagerFormData)
        {
            return formManagerFormData.Status == (int)FormStatus.Signed && !formManagerFormData.AreThereDeskFields();
        }
        /// <summary>
        /// Only Canceled blocks interaction; every other status, including Declined, allows it.
        /// </summary>
        public static bool IsFormInteractionEnabled(FormStatus formStatus)
        {
            return formStatus != FormStatus.Canceled;
        }
        
        public static bool IsFormDeletionEnabled(FormStatus formStatus)
        {
            return formStatus == FormStatus.Draft || formStatus == FormStatus.InProgress;
        }
        
        /// <summary>
        /// The string overloads compare against the exact, case-sensitive names that ConvertStatus
        /// produces.
        /// </summary>
        public static bool IsFormInteractionEnabled(string formStatus)
        {
            return formStatus != "Canceled";
        }
        
        public static bool IsFormDeletionEnabled(string formStatus)
        {
            return formStatus == "Draft" || formStatus == "InProgress";
        }

        /// <summary>
        /// Uppercases every 'm' and then restores minutes that follow a colon: "mm/dd/yyyy hh:mm"
        /// becomes "MM/dd/yyyy hh:MM" and then "MM/dd/yyyy hh:mm". The validity check formats the
        /// current time with the input as given, and only a FormatException swaps in the standard
        /// constant.
        /// </summary>
        public static string SanitizeDateFormat(string dateFormat)
        {
            string standardDate = dateFormat.Replace("m", "M").Replace(":MM", ":mm");
            try
            {
                var standardDateFromString = DateTime.Now.ToString(dateFormat);
            }
            catch (FormatException)
            {
                standardDate = Constants.StandardFormDateFormat;
            }
            
            return standardDate;
        }
        
        public static List<string> GetTemplateCategories(List<CommonFormManagerTemplate> templates)
        {
            var categories = new List<string>();
            bool hasUncategorized = false;
            // Regulatory templates are left out of the categories, and duplicates are dropped with
            // an ordinal, case-sensitive Contains.
            foreach (var template in templates.Where(t => !t.IsRegulatory).ToList())
            {
                if (template.Category == "Uncategorized")
                {
                    hasUncategorized = true;
                }
                else if (!categories.Contains(template.Category))
                {
                    categories.Add(template.Category);
                }
            }

            // Natural, case-insensitive ordering puts "Area 2" before "Area 10"; "Uncategorized"
            // is appended after sorting so it always comes last.
            categories = categories.OrderBy(x => x, StringComparer.OrdinalIgnoreCase.WithNaturalSort()).ToList();
            
            if(hasUncategorized)
            {
                categories.Add("Uncategorized");
            }
            return categories;
        }
}
