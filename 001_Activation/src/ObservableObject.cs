using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Controls;
using System.Reflection;

public abstract class ObservableObject : INotifyPropertyChanged
{
    private bool throwOnMissing;

    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged(string propertyName)
    {
        // Copying the delegate first means a handler removed between the null check and the call
        // cannot cause a null invocation.
        var handler = PropertyChanged;
        if (handler != null)
        {
            var changedargument = new PropertyChangedEventArgs(propertyName);
            handler(this, changedargument);
        }
    }

    protected virtual bool ShouldThrowOnMissing()
    {
        return throwOnMissing;
    }

	private void SetThrowOnMissing(bool value)
	{
		throwOnMissing = value;
	}

	/// <summary>
	/// Conditional("DEBUG") removes calls to this method from release builds, arguments included.
	/// </summary>
	[Conditional("DEBUG")]
    [DebuggerStepThrough]
    public virtual void CheckPropertyName(string propertyName)
    {
        // Verify that the property name matches a real,  
        // public, instance property on this object.
        if (TypeDescriptor.GetProperties(this)[propertyName] == null)
        {
            string msg = StringTable.Get(-2074895117) + propertyName;

            // A name with no matching property throws only when ShouldThrowOnMissing returns true;
            // otherwise the mismatch is ignored.
            if (ShouldThrowOnMissing())
                throw new Exception(msg);
        }
    }
}
