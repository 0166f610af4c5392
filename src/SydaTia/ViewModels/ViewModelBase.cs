/*
 * Base for view models that tells bound views when a property changes. Derived setters pass their
 * backing field to SetProperty, which stores the new value and notifies.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SydaTia.ViewModels
{
    /// <summary>
    /// 视图模型基类：界面绑定的属性改变时通知界面刷新
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 设置属性的值，值有变化时发出 PropertyChanged 通知
        /// </summary>
        protected void SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // The default comparer decides equality, so an unchanged value returns early and fires
            // no event.
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return;
            }

            field = value;
            // CallerMemberName fills in the calling setter's property name. The ?. skips the raise
            // when nothing subscribes.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
