// Stand-in for the maker's Sri.Xamarin library: the behavior that runs commands when an event of its element fires.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace Sri.Xamarin.Behaviors
{
    /// <summary>
    /// Runs its InvokeCommandAction children when the element's event named EventName fires. The
    /// actions' bindings resolve against the element's BindingContext.
    /// </summary>
    [ContentProperty(nameof(Actions))]
    public class EventHandlerBehavior : Behavior<VisualElement>
    {
        VisualElement _Element;
        EventInfo _Event;
        Delegate _Handler;

        public string EventName { get; set; }

        public IList<InvokeCommandAction> Actions { get; } = new List<InvokeCommandAction>();

        protected override void OnAttachedTo(VisualElement bindable)
        {
            base.OnAttachedTo(bindable);
            _Element = bindable;
            _Event = bindable.GetType().GetRuntimeEvent(EventName);
            _Handler = Delegate.CreateDelegate(_Event.EventHandlerType, this, typeof(EventHandlerBehavior).GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance));
            _Event.AddEventHandler(bindable, _Handler);
        }

        protected override void OnDetachingFrom(VisualElement bindable)
        {
            _Event.RemoveEventHandler(bindable, _Handler);
            _Element = null;
            base.OnDetachingFrom(bindable);
        }

        void OnEvent(object sender, EventArgs e)
        {
            foreach (var action in Actions)
            {
                action.BindingContext = _Element.BindingContext;
                if (action.Command?.CanExecute(null) == true) action.Command.Execute(null);
            }
        }
    }

    public class InvokeCommandAction : BindableObject
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(InvokeCommandAction));

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }
    }
}
