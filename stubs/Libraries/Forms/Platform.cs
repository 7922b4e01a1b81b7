// Stand-in for Xamarin.Forms.Platform.Android: the activity base, the export attributes and the renderer bases.
using System;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>The activity that hosts a Forms application.</summary>
    public class FormsApplicationActivity : global::Android.App.Activity
    {
        /// <summary>The application the phone shows: the last one given to LoadApplication.</summary>
        public static Application LoadedApplication { get; private set; }

        /// <summary>Makes the application current, shows it and starts it.</summary>
        protected void LoadApplication(Application application)
        {
            if (application == null)
                throw new ArgumentNullException(nameof(application));
            if (Application.Current != application)
                Application.SetCurrentApplication(application);
            LoadedApplication = application;
            // Starts the application as soon as it is loaded, whereas Xamarin.Forms sends the
            // start from the activity's OnStart.
            application.SendStart();
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportCellAttribute : HandlerAttribute
    {
        public ExportCellAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }

        public TElement NewElement { get; }
    }

    /// <summary>Pairs a Forms view with its native view. Nothing is drawn on this phone.</summary>
    public abstract class ViewRenderer<TView, TNativeView> : IRegisterable
        where TView : View where TNativeView : global::Android.Views.View
    {
        public TView Element { get; private set; }

        public TNativeView Control { get; private set; }

        public event EventHandler<ElementChangedEventArgs<TView>> ElementChanged;

        public void SetElement(TView element)
        {
            var old = Element;
            Element = element;
            // Only raises OnElementChanged; the Xamarin.Forms renderer also subscribes to the
            // element's property changes.
            OnElementChanged(new ElementChangedEventArgs<TView>(old, element));
        }

        protected void SetNativeControl(TNativeView control) => Control = control;

        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e) => ElementChanged?.Invoke(this, e);
    }

    public class LabelRenderer : ViewRenderer<Label, global::Android.Widget.TextView>
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            // The TextView gets no text, colour or font, while Xamarin.Forms' LabelRenderer copies
            // them from the Label.
            if (e.NewElement != null && Control == null)
                SetNativeControl(new global::Android.Widget.TextView());
            base.OnElementChanged(e);
        }
    }

    public class SwitchCellRenderer : IRegisterable
    {
    }
}
