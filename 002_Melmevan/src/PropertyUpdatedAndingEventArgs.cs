/*
 * Event data naming the object, property and proposed value of an update; the "updating" variant
 * adds a writable Cancled flag that handlers may set.
 */
using System;

namespace Melmevan
{
  public  class PropertyUpdatedEventArgs : EventArgs
  {
    public object Target { get; }
    public string PropertyName { get; }
    public object NewValue { get; }
    public PropertyUpdatedEventArgs(object target, string propName, object newValue)
    {
      this.Target = target;
      this.PropertyName = propName;
      this.NewValue = newValue;
    }

  }
  public class PropertyUpdatingEventArgs : PropertyUpdatedEventArgs
  {
    public bool Cancled { get; set; }
    public PropertyUpdatingEventArgs(object target, string propName, object newValue) : base(target, propName, newValue)
    {
    }
  }
}
