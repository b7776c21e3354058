namespace Beldevia
{
  using System;
  using Beldevia;

  /// <summary>
  ///   <para>  Base of the Net Producter's Message object.</para>
  /// </summary>
  /// <remarks> All classes defined by the server are inherited from this class.</remarks>
  public class NativeObject: IDisposable
  {
    /// <summary>
    /// Native handle owned by this wrapper. Derived classes assign it, and it is released when the
    /// wrapper is disposed or finalized.
    /// </summary>
    protected unsafe BeldeviaOpaqueImapSession *mObject;
    protected unsafe NativeObject()
    {
      mObject = null;
    }
    ~NativeObject()
    {
      unsafe
      {
        // Dispose clears the pointer after its release, so the release call runs only once.
        NativeMethods.BeldeviaObjectRelease(mObject);
      }
    }
    /// <summary>
    ///   <para>  Dispose the object.</para>
    /// </summary>
    protected virtual void Dispose(Boolean disposing)
    {
      if (disposing)
      {
        unsafe
        {
          NativeMethods.BeldeviaObjectRelease(mObject);
          mObject = null;
        }
      }
    }
    /// <summary>
    ///   <para>  Dispose the object.</para>
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
  }
}
