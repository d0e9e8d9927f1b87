// Stand-in for the PSPDFKit PDF SDK: PSPDFKit.Annotations.*, PSPDFKit.Document.*, PSPDFKit.Forms,
// only the members the app calls. A document holds its pages' annotations and its form fields with
// their values (it reads no PDF: a document opened from a file has no fields).
namespace PSPDFKit.Annotations.Actions
{
    public abstract class Action : global::Java.Lang.Object { }
    public class JavaScriptAction : Action
    {
        public JavaScriptAction(string script) { Script = script; }
        public virtual string Script { get; }
    }
}
namespace PSPDFKit.Annotations
{
    using Action = global::PSPDFKit.Annotations.Actions.Action;
    using Bitmap = global::Android.Graphics.Bitmap;
    using EnumSet = global::Java.Util.EnumSet;
    using RectF = global::Android.Graphics.RectF;

    public abstract class Annotation : global::Java.Lang.Object
    {
        readonly Dictionary<AnnotationTriggerEvent, Action> actions = new();
        protected Annotation(int pageIndex, RectF boundingBox) { PageIndex = pageIndex; BoundingBox = boundingBox ?? new RectF(); }
        public virtual int PageIndex { get; internal set; }
        public virtual RectF BoundingBox { get; set; }
        public virtual int FillColor { get; set; }
        public virtual EnumSet Flags { get; set; } = new();
        public virtual IDictionary<AnnotationTriggerEvent, Action> AdditionalActions => actions;
        /// <summary>
        /// Actions are only stored and no script ever runs, so format and calculate actions never
        /// update fields here, unlike PSPDFKit with JavaScript enabled.
        /// </summary>
        public virtual void SetAdditionalAction(AnnotationTriggerEvent triggerEvent, Action action) => actions[triggerEvent] = action;
    }
    /// <summary>The widget that shows a form element on its page.</summary>
    public class WidgetAnnotation : Annotation
    {
        public WidgetAnnotation(int pageIndex, RectF boundingBox) : base(pageIndex, boundingBox) { }
    }
    public class StampAnnotation : Annotation
    {
        public StampAnnotation(int pageIndex, RectF rect, Bitmap bitmap) : base(pageIndex, rect) { Bitmap = bitmap; }
        public virtual Bitmap Bitmap { get; set; }
    }
    public sealed class AnnotationFlags : global::Java.Lang.Object
    {
        public static AnnotationFlags Readonly { get; } = new();
        public static AnnotationFlags Hidden { get; } = new();
    }
    public sealed class AnnotationTriggerEvent : global::Java.Lang.Object
    {
        public static AnnotationTriggerEvent FieldFormat { get; } = new();
        public static AnnotationTriggerEvent FormCalculate { get; } = new();
        public static AnnotationTriggerEvent FormChanged { get; } = new();
    }
    public interface IAnnotationProvider : global::Android.Runtime.IJavaObject
    {
        IList<Annotation> GetAnnotations(int pageIndex);
        void AddAnnotationToPage(Annotation annotation);
        void RemoveAnnotationFromPage(Annotation annotation);
        void AddOnAnnotationUpdatedListener(IOnAnnotationUpdatedListener listener);
        void RemoveOnAnnotationUpdatedListener(IOnAnnotationUpdatedListener listener);
        public interface IOnAnnotationUpdatedListener : global::Android.Runtime.IJavaObject
        {
            void OnAnnotationCreated(Annotation annotation);
            void OnAnnotationUpdated(Annotation annotation);
            void OnAnnotationRemoved(Annotation annotation);
            void OnAnnotationZOrderChanged(int pageIndex, IList<Annotation> oldOrder, IList<Annotation> newOrder);
        }
    }
}
namespace PSPDFKit.Forms
{
    using Bitmap = global::Android.Graphics.Bitmap;
    using Integer = global::Java.Lang.Integer;
    using WidgetAnnotation = global::PSPDFKit.Annotations.WidgetAnnotation;

    public sealed class FormType : global::Java.Lang.Object
    {
        readonly string name;
        FormType(string name) { this.name = name; }
        public static FormType Text { get; } = new("Text");
        public static FormType Checkbox { get; } = new("Checkbox");
        public static FormType Radiobutton { get; } = new("Radiobutton");
        public static FormType Combobox { get; } = new("Combobox");
        public static FormType Listbox { get; } = new("Listbox");
        public static FormType Pushbutton { get; } = new("Pushbutton");
        public static FormType Signature { get; } = new("Signature");
        public override string ToString() => name;
    }
    public sealed class TextInputFormat : global::Java.Lang.Object
    {
        public static TextInputFormat Normal { get; } = new();
        public static TextInputFormat Number { get; } = new();
        public static TextInputFormat Date { get; } = new();
        public static TextInputFormat Time { get; } = new();
    }
    public class FormOption : global::Java.Lang.Object
    {
        public FormOption(string label, string value) { Label = label; Value = value; }
        public string Label { get; }
        public string Value { get; }
    }
    /// <summary>A field: its name and its elements (one widget each; a radio group has several).</summary>
    public class FormField : global::Java.Lang.Object
    {
        public FormField(string fullyQualifiedName, IEnumerable<FormElement> elements)
        {
            FullyQualifiedName = fullyQualifiedName;
            FormElements = elements.ToList();
            foreach (var e in FormElements) e.FormField = this;
        }
        public virtual string FullyQualifiedName { get; }
        public virtual string Name => FullyQualifiedName.Split('.').Last();
        public virtual IList<FormElement> FormElements { get; }
        public virtual FormElement FormElement => FormElements.FirstOrDefault();
        public virtual FormType Type => FormElement?.Type;
        internal event Action<FormElement> Updated;
        internal void Changed(FormElement element) => Updated?.Invoke(element);
    }
    public abstract class FormElement : global::Java.Lang.Object
    {
        protected FormElement(WidgetAnnotation annotation) { Annotation = annotation; }
        public virtual WidgetAnnotation Annotation { get; }
        public virtual FormField FormField { get; internal set; }
        public virtual string FullyQualifiedName => FormField?.FullyQualifiedName;
        public virtual string Name => FormField?.Name;
        public abstract FormType Type { get; }
        public virtual bool IsReadOnly { get; set; }
        protected bool Change(Action change) { if (IsReadOnly) return false; change(); FormField?.Changed(this); return true; }
    }
    public class TextFormElement : FormElement
    {
        public TextFormElement(WidgetAnnotation annotation, TextInputFormat inputFormat = null) : base(annotation) { InputFormat = inputFormat ?? TextInputFormat.Normal; }
        public override FormType Type => FormType.Text;
        public virtual string Text { get; private set; }
        /// <summary>
        /// Returns Text as entered, whereas PSPDFKit applies the field's format to give this value.
        /// </summary>
        public virtual string FormattedContents => Text;
        public virtual TextInputFormat InputFormat { get; }
        public virtual bool SetText(string text) => Change(() => Text = text);
    }
    public abstract class SelectableFormElement : FormElement
    {
        protected SelectableFormElement(WidgetAnnotation annotation) : base(annotation) { }
        public virtual bool IsSelected { get; private set; }
        public virtual bool Select() => Change(() => SetSelected(true));
        public virtual bool Deselect() => Change(() => SetSelected(false));
        private protected virtual void SetSelected(bool selected) => IsSelected = selected;
    }
    public class CheckBoxFormElement : SelectableFormElement
    {
        public CheckBoxFormElement(WidgetAnnotation annotation) : base(annotation) { }
        public override FormType Type => FormType.Checkbox;
    }
    /// <summary>Selecting one radio button of a field deselects the others.</summary>
    public class RadioButtonFormElement : SelectableFormElement
    {
        public RadioButtonFormElement(WidgetAnnotation annotation, string exportValue) : base(annotation) { ExportValue = exportValue; }
        public override FormType Type => FormType.Radiobutton;
        public virtual string ExportValue { get; }
        public virtual IList<RadioButtonFormElement> RadioGroup => FormField?.FormElements.OfType<RadioButtonFormElement>().ToList() ?? new List<RadioButtonFormElement> { this };
        private protected override void SetSelected(bool selected)
        {
            if (selected) foreach (var other in RadioGroup.Where(r => r != this)) other.Deselect();
            base.SetSelected(selected);
        }
    }
    public abstract class ChoiceFormElement : FormElement
    {
        IList<Integer> selected = new List<Integer>();
        protected ChoiceFormElement(WidgetAnnotation annotation, IList<FormOption> options) : base(annotation) { Options = options ?? new List<FormOption>(); }
        public virtual IList<FormOption> Options { get; set; }
        public virtual IList<Integer> SelectedIndexes { get => selected; set => Change(() => selected = value ?? new List<Integer>()); }
    }
    public class ComboBoxFormElement : ChoiceFormElement
    {
        public ComboBoxFormElement(WidgetAnnotation annotation, IList<FormOption> options) : base(annotation, options) { }
        public override FormType Type => FormType.Combobox;
    }
    public class ListBoxFormElement : ChoiceFormElement
    {
        public ListBoxFormElement(WidgetAnnotation annotation, IList<FormOption> options) : base(annotation, options) { }
        public override FormType Type => FormType.Listbox;
    }
    /// <summary>A push button's face shows an image.</summary>
    public class PushButtonFormElement : FormElement
    {
        Bitmap bitmap;
        public PushButtonFormElement(WidgetAnnotation annotation) : base(annotation) { }
        public override FormType Type => FormType.Pushbutton;
        public virtual Bitmap Bitmap { get => bitmap; set => Change(() => bitmap = value); }
    }
    public class SignatureFormElement : FormElement
    {
        public SignatureFormElement(WidgetAnnotation annotation) : base(annotation) { }
        public override FormType Type => FormType.Signature;
    }
    public interface IFormProvider : global::Android.Runtime.IJavaObject
    {
        IList<FormField> FormFields { get; }
        IList<FormElement> FormElements { get; }
        FormField GetFormFieldWithFullyQualifiedName(string fullyQualifiedName);
    }
}
namespace PSPDFKit.Document
{
    using Annotation = global::PSPDFKit.Annotations.Annotation;
    using FormElement = global::PSPDFKit.Forms.FormElement;
    using FormField = global::PSPDFKit.Forms.FormField;
    using IAnnotationProvider = global::PSPDFKit.Annotations.IAnnotationProvider;
    using IFormProvider = global::PSPDFKit.Forms.IFormProvider;

    public interface IPdfDocument : global::Android.Runtime.IJavaObject
    {
        string DocumentPath { get; }
        int PageCount { get; }
        IAnnotationProvider AnnotationProvider { get; }
        IFormProvider FormProvider { get; }
        bool SaveIfModified();
    }
    public class DocumentSaveOptions : global::Java.Lang.Object { }
    /// <summary>A document's fields and annotations, kept in memory; it is modified by any change to them until saved.</summary>
    public class PdfDocument : global::Java.Lang.Object, IPdfDocument, IFormProvider, IAnnotationProvider
    {
        readonly List<Annotation> annotations = new();
        readonly List<IAnnotationProvider.IOnAnnotationUpdatedListener> listeners = new();
        public PdfDocument(string documentPath, int pageCount, IEnumerable<FormField> fields)
        {
            DocumentPath = documentPath;
            PageCount = pageCount;
            FormFields = fields?.ToList() ?? new List<FormField>();
            foreach (var f in FormFields) f.Updated += e => { Modified = true; FormElementUpdated?.Invoke(e); };
        }
        public string DocumentPath { get; }
        public int PageCount { get; }
        public bool Modified { get; private set; }
        public IAnnotationProvider AnnotationProvider => this;
        public IFormProvider FormProvider => this;
        public IList<FormField> FormFields { get; }
        public IList<FormElement> FormElements => FormFields.SelectMany(f => f.FormElements).ToList();
        public FormField GetFormFieldWithFullyQualifiedName(string fullyQualifiedName) => FormFields.FirstOrDefault(f => f.FullyQualifiedName == fullyQualifiedName);
        internal event Action<FormElement> FormElementUpdated;
        public IList<Annotation> GetAnnotations(int pageIndex) => annotations.Where(a => a.PageIndex == pageIndex).Concat(FormElements.Select(e => (Annotation)e.Annotation).Where(a => a?.PageIndex == pageIndex)).ToList();
        /// <summary>
        /// Listeners hear only of creation and removal: OnAnnotationUpdated and
        /// OnAnnotationZOrderChanged are never called, whereas PSPDFKit also reports changes to an
        /// annotation.
        /// </summary>
        public void AddAnnotationToPage(Annotation annotation) { annotations.Add(annotation); Modified = true; foreach (var l in listeners.ToList()) l.OnAnnotationCreated(annotation); }
        public void RemoveAnnotationFromPage(Annotation annotation) { if (!annotations.Remove(annotation)) return; Modified = true; foreach (var l in listeners.ToList()) l.OnAnnotationRemoved(annotation); }
        public void AddOnAnnotationUpdatedListener(IAnnotationProvider.IOnAnnotationUpdatedListener listener) => listeners.Add(listener);
        public void RemoveOnAnnotationUpdatedListener(IAnnotationProvider.IOnAnnotationUpdatedListener listener) => listeners.Remove(listener);
        /// <summary>Saving keeps the values (nothing is written to the file); true when there was something to save.</summary>
        public bool SaveIfModified() { var was = Modified; Modified = false; return was; }
    }
}
namespace PSPDFKit.Document.Processor
{
    using File = global::Java.IO.File;
    using IPdfDocument = global::PSPDFKit.Document.IPdfDocument;

    public class PdfProcessorTask : global::Java.Lang.Object
    {
        internal IPdfDocument Document;
        public static PdfProcessorTask FromDocument(IPdfDocument document) => new() { Document = document };
        /// <summary>
        /// The mode is ignored and the task is returned unchanged, so Flatten has no effect, unlike
        /// PSPDFKit, which flattens the annotations into the page content.
        /// </summary>
        public virtual PdfProcessorTask ChangeAllAnnotations(AnnotationProcessingMode mode) => this;
        public sealed class AnnotationProcessingMode : global::Java.Lang.Object
        {
            public static AnnotationProcessingMode Flatten { get; } = new();
            public static AnnotationProcessingMode Keep { get; } = new();
        }
    }
    /// <summary>Writes the processed document: a copy of its file (no PDF is rewritten).</summary>
    public class PdfProcessor : global::Java.Lang.Object
    {
        public static void ProcessDocument(PdfProcessorTask task, File outputFile)
        {
            // The copy carries none of the in-memory form values or added annotations, unlike
            // PSPDFKit, which writes the document's current state.
            if (task.Document.DocumentPath is { } path && System.IO.File.Exists(path)) System.IO.File.Copy(path, outputFile.AbsolutePath, true);
            else throw new global::Java.IO.IOException("The document has no file to process.");
        }
    }
}
namespace PSPDFKit.Document.Search
{
    using RectF = global::Android.Graphics.RectF;

    public class TextBlock : global::Java.Lang.Object
    {
        public virtual IList<RectF> PageRects { get; } = new List<RectF>();
    }
    public class SearchResult : global::Java.Lang.Object
    {
        public virtual int PageIndex { get; init; }
        public virtual TextBlock TextBlock { get; init; } = new();
    }
    /// <summary>The stand-in extracts no text: a search finds nothing.</summary>
    public class TextSearch : global::Java.Lang.Object
    {
        public TextSearch(global::PSPDFKit.Document.IPdfDocument document, global::PSPDFKit.Configuration.PdfConfiguration configuration) { }
        public virtual IList<SearchResult> PerformSearch(string searchTerm) => new List<SearchResult>();
    }
}
