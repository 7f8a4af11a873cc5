// Stand-in for the maker's Sri.Xamarin library: shorthand for the bindable properties of its controls.
using System;
using Xamarin.Forms;

namespace Sri.Xamarin.Controls
{
    internal static class Prop
    {
        public static BindableProperty Create<TOwner, T>(string name, T defaultValue = default, BindingMode mode = BindingMode.OneWay, Action<TOwner, T> changed = null)
            where TOwner : BindableObject =>
            BindableProperty.Create(name, typeof(T), typeof(TOwner), defaultValue, mode,
                propertyChanged: changed == null ? null : (b, o, n) => changed((TOwner)b, (T)n));

        /// <summary>
        /// Binds the inner view's property to the control's property named path.
        /// </summary>
        public static T Bind<T>(this T target, BindableProperty property, BindableObject source, string path, BindingMode mode = BindingMode.OneWay) where T : BindableObject
        {
            target.SetBinding(property, new Binding(path, mode, source: source));
            return target;
        }
    }
}
