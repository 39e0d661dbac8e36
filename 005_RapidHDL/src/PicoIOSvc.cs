using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;

[WebServiceBinding(Name = "PicoIOSvcSoap", Namespace = "http://fpga-server.example/")]
[GeneratedCode("wsdl", "2.0.50727.3038")]
[DebuggerStepThrough]
[DesignerCategory("code")]
public class PicoIOSvc : SoapHttpClientProtocol
{
    private SendOrPostCallback HelloWorldOperationCompleted;
    private SendOrPostCallback AttachOperationCompleted;
    private SendOrPostCallback ResetOperationCompleted;
    private SendOrPostCallback StopClockOperationCompleted;
    private SendOrPostCallback StartClockOperationCompleted;
    private SendOrPostCallback StartClockCyclesOperationCompleted;
    private SendOrPostCallback WriteDataOperationCompleted;
    private SendOrPostCallback StoreAddressOperationCompleted;
    private SendOrPostCallback ReadOperationCompleted;
    private SendOrPostCallback ReadIOStatusRegOperationCompleted;
    private SendOrPostCallback WriteArrayOperationCompleted;
    private SendOrPostCallback ReadArrayOperationCompleted;

    public PicoIOSvc(string pstrURL)
    {
        this.Url = "http://" + pstrURL + "/PicoIOSvc.asmx";
    }

    public event HelloWorldCompletedEventHandler HelloWorldCompleted;
    public event AttachCompletedEventHandler AttachCompleted;
    public event ResetCompletedEventHandler ResetCompleted;
    public event StopClockCompletedEventHandler StopClockCompleted;
    public event StartClockCompletedEventHandler StartClockCompleted;
    public event StartClockCyclesCompletedEventHandler StartClockCyclesCompleted;
    public event WriteDataCompletedEventHandler WriteDataCompleted;
    public event StoreAddressCompletedEventHandler StoreAddressCompleted;
    public event ReadCompletedEventHandler ReadCompleted;
    public event ReadIOStatusRegCompletedEventHandler ReadIOStatusRegCompleted;
    public event WriteArrayCompletedEventHandler WriteArrayCompleted;
    public event ReadArrayCompletedEventHandler ReadArrayCompleted;

    // HelloWorld

    [SoapDocumentMethod("http://fpga-server.example/HelloWorld", RequestNamespace = "http://fpga-server.example/", ResponseNamespace = "http://fpga-server.example/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
    public string HelloWorld()
    {
        object[] results = this.Invoke("HelloWorld", new object[0]);
        return (string)results[0];
    }

    public IAsyncResult BeginHelloWorld(AsyncCallback callback, object asyncState)
    {
        return this.BeginInvoke("HelloWorld", new object[0], callback, asyncState);
    }

    public string EndHelloWorld(IAsyncResult asyncResult)
    {
        object[] results = this.EndInvoke(asyncResult);
        return (string)results[0];
    }

    public void HelloWorldAsync()
    {
        this.HelloWorldAsync(null);
    }

    public void HelloWorldAsync(object userState)
    {
        if (this.HelloWorldOperationCompleted == null)
            this.HelloWorldOperationCompleted = new SendOrPostCallback(this.OnHelloWorldOperationCompleted);
        this.InvokeAsync("HelloWorld", new object[0], this.HelloWorldOperationCompleted, userState);
    }

    private void OnHelloWorldOperationCompleted(object arg)
    {
        if (this.HelloWorldCompleted != null)
        {
            InvokeCompletedEventArgs invokeArgs = (InvokeCompletedEventArgs)arg;
            this.HelloWorldCompleted(this, new HelloWorldCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }

    // Attach

    [SoapDocumentMethod("http://fpga-server.example/Attach", RequestNamespace = "http://fpga-server.example/", ResponseNamespace = "http://fpga-server.example/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
    public string Attach(string sImageName)
    {
        object[] results = this.Invoke("Attach", new object[] { sImageName });
        return (string)results[0];
    }

    public IAsyncResult BeginAttach(string sImageName, AsyncCallback callback, object asyncState)
    {
        return this.BeginInvoke("Attach", new object[] { sImageName }, callback, asyncState);
    }

    public string EndAttach(IAsyncResult asyncResult)
    {
        object[] results = this.EndInvoke(asyncResult);
        return (string)results[0];
    }

    public void AttachAsync(string sImageName)
    {
        this.AttachAsync(sImageName, null);
    }

    public void AttachAsync(string sImageName, object userState)
    {
        if (this.AttachOperationCompleted == null)
            this.AttachOperationCompleted = new SendOrPostCallback(this.OnAttachOperationCompleted);
        this.InvokeAsync("Attach", new object[] { sImageName }, this.AttachOperationCompleted, userState);
    }

    private void OnAttachOperationCompleted(object arg)
    {
        if (this.AttachCompleted != null)
        {
            InvokeCompletedEventArgs invokeArgs = (InvokeCompletedEventArgs)arg;
            this.AttachCompleted(this, new AttachCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }

    // Reset

    [SoapDocumentMethod("http://fpga-server.example/Reset", RequestNamespace = "http://fpga-server.example/", ResponseNamespace = "http://fpga-server.example/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
    public void Reset()
    {
        this.Invoke("Reset", new object[0]);
    }

    public IAsyncResult BeginReset(AsyncCallback callback, object asyncState)
    {
        return this.BeginInvoke("Reset", new object[0], callback, asyncState);
    }

    public void EndReset(IAsyncResult asyncResult)
    {
        this.EndInvoke(asyncResult);
    }

    public void ResetAsync()
    {
        this.ResetAsync(null);
    }

    public void ResetAsync(object userState)
    {
        if (this.ResetOperationCompleted == null)
            this.ResetOperationCompleted = new SendOrPostCallback(this.OnResetOperationCompleted);
        this.InvokeAsync("Reset", new object[0], this.ResetOperationCompleted, userState);
    }

    private void OnResetOperationCompleted(object arg)
    {
        if (this.ResetCompleted != null)
        {
            InvokeCompletedEventArgs invokeArgs = (InvokeCompletedEventArgs)arg;
            this.ResetCompleted(this, new AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }

    // StopClock

    [SoapDocumentMethod("http://fpga-server.example/StopClock", RequestNamespace = "http://fpga-server.example/", ResponseNamespace = "http://fpga-server.example/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
    public void StopClock()
    {
        this.Invoke("StopClock", new object[0]);
    }

    public IAsyncResult BeginStopClock(AsyncCallback callback, object asyncState)
    {
        return this.BeginInvoke("StopClock", new object[0], callback, asyncState);
    }

    public void EndStopClock(IAsyncResult asyncResult)
    {
        this.EndInvoke(asyncResult);
    }

    public void StopClockAsync()
    {
        this.StopClockAsync(null);
    }

    public void StopClockAsync(object userState)
    {
        if (this.StopClockOperationCompleted == null)
            this.StopClockOperationCompleted = new SendOrPostCallback(this.OnStopClockOperationCompleted);
        this.InvokeAsync("StopClock", new object[0], this.StopClockOperationCompleted, userState);
    }

    private void OnStopClockOperationCompleted(object arg)
    {
        if (this.StopClockCompleted != null)
        {
            InvokeCompletedEventArgs invokeArgs = (InvokeCompletedEventArgs)arg;
            this.StopClockCompleted(this, new AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }

    // StartClock

    [SoapDocumentMethod("http://fpga-server.example/StartClock", RequestNamespace = "http://fpga-server.example/", ResponseNamespace = "http://fpga-server.example/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
    public void StartClock()
    {
        this.Invoke("StartClock", new object[0]);
    }

    public IAsyncResult BeginStartClock(AsyncCallback callback, object asyncState)
    {
        return this.BeginInvoke("StartClock", new object[0], callback, asyncState);
    }

    public void EndStartClock(IAsyncResult asyncResult)
    {
        this.EndInvoke(asyncResult);
    }

    public void StartClockAsync()
    {
        this.StartClockAsync(null);
    }

    public void StartClockAsync(object userState)
    {
        if (this.StartClockOperationCompleted == null)
            this.StartClockOperationCompleted = new SendOrPostCallback(this.OnStartClockOperationCompleted);
        this.InvokeAsync("StartClock", new object[0], this.StartClockOperationCompleted, userState);
    }

    private void OnStartClockOperationCompleted(object arg)
    {
        if (this.StartClockCompleted != null)
        {
            InvokeCompletedEventArgs invokeArgs = (InvokeCompletedEventArgs)arg;
            this.StartClockCompleted(this, new AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }

    // StartClockCycles

    [SoapDocumentMethod("http://fpga-server.example/StartClockCycles", RequestNamespace = "http://fpga-server.example/", ResponseNamespace = "http://fpga-server.example/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
    public void StartClockCycles(int cycles)
    {
        this.Invoke("StartClockCycles", new object[] { cycles });
    }

    public IAsyncResult BeginStartClockCycles(int cycles, AsyncCallback callback, object asyncState)
    {
        return this.BeginInvoke("StartClockCycles", new object[] { cycles }, callback, asyncState);
    }

    public void EndStartClockCycles(IAsyncResult asyncResult)
    {
        this.EndInvoke(asyncResult);
    }

    public void StartClockCyclesAsync(int cycles)
    {
        this.StartClockCyclesAsync(cycles, null);
    }

    public void StartClockCyclesAsync(int cycles, object userState)
    {
        if (this.StartClockCyclesOperationCompleted == null)
            this.StartClockCyclesOperationCompleted = new SendOrPostCallback(this.OnStartClockCyclesOperationCompleted);
        this.InvokeAsync("StartClockCycles", new object[] { cycles }, this.StartClockCyclesOperationCompleted, userState);
    }

    private void OnStartClockCyclesOperationCompleted(object arg)
    {
        if (this.StartClockCyclesCompleted != null)
        {
            InvokeCompletedEventArgs invokeArgs = (InvokeCompletedEventArgs)arg;
            this.StartClockCyclesCompleted(this, new AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }

    // WriteData

    [SoapDocumentMethod("http://fpga-server.example/WriteData", RequestNamespace = "http://fpga-server.example/", ResponseNamespace = "http://fpga-server.example/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
    public void WriteData(int value)
    {
        this.Invoke("WriteData", new object[] { value });
    }

    public IAsyncResult BeginWriteData(int value, AsyncCallback callback, object asyncState)
    {
        return this.BeginInvoke("WriteData", new object[] { value }, callback, asyncState);
    }

    public void EndWriteData(IAsyncResult asyncResult)
    {
        this.EndInvoke(asyncResult);
    }

    public void WriteDataAsync(int value)
    {
        this.WriteDataAsync(value, null);
    }

    public void WriteDataAsync(int value, object userState)
    {
        if (this.WriteDataOperationCompleted == null)
            this.WriteDataOperationCompleted = new SendOrPostCallback(this.OnWriteDataOperationCompleted);
        this.InvokeAsync("WriteData", new object[] { value }, this.WriteDataOperationCompleted, userState);
    }

    private void OnWriteDataOperationCompleted(object arg)
    {
        if (this.WriteDataCompleted != null)
        {
            InvokeCompletedEventArgs invokeArgs = (InvokeCompletedEventArgs)arg;
            this.WriteDataCompleted(this, new AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }

    // StoreAddress

    [SoapDocumentMethod("http://fpga-server.example/StoreAddress", RequestNamespace = "http://fpga-server.example/", ResponseNamespace = "http://fpga-server.example/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
    public void StoreAddress(int addr)
    {
        this.Invoke("StoreAddress", new object[] { addr });
    }

    public IAsyncResult BeginStoreAddress(int addr, AsyncCallback callback, object asyncState)
    {
        return this.BeginInvoke("StoreAddress", new object[] { addr }, callback, asyncState);
    }

    public void EndStoreAddress(IAsyncResult asyncResult)
    {
        this.EndInvoke(asyncResult);
    }

    public void StoreAddressAsync(int addr)
    {
        this.StoreAddressAsync(addr, null);
    }

    public void StoreAddressAsync(int addr, object userState)
    {
        if (this.StoreAddressOperationCompleted == null)
            this.StoreAddressOperationCompleted = new SendOrPostCallback(this.OnStoreAddressOperationCompleted);
        this.InvokeAsync("StoreAddress", new object[] { addr }, this.StoreAddressOperationCompleted, userState);
    }

    private void OnStoreAddressOperationCompleted(object arg)
    {
        if (this.StoreAddressCompleted != null)
        {
            InvokeCompletedEventArgs invokeArgs = (InvokeCompletedEventArgs)arg;
            this.StoreAddressCompleted(this, new AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }

    // Read

    [SoapDocumentMethod("http://fpga-server.example/Read", RequestNamespace = "http://fpga-server.example/", ResponseNamespace = "http://fpga-server.example/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
    public int Read(int addr)
    {
        object[] results = this.Invoke("Read", new object[] { addr });
        return (int)results[0];
    }

    public IAsyncResult BeginRead(int addr, AsyncCallback callback, object asyncState)
    {
        return this.BeginInvoke("Read", new object[] { addr }, callback, asyncState);
    }

    public int EndRead(IAsyncResult asyncResult)
    {
        object[] results = this.EndInvoke(asyncResult);
        return (int)results[0];
    }

    public void ReadAsync(int addr)
    {
        this.ReadAsync(addr, null);
    }

    public void ReadAsync(int addr, object userState)
    {
        if (this.ReadOperationCompleted == null)
            this.ReadOperationCompleted = new SendOrPostCallback(this.OnReadOperationCompleted);
        this.InvokeAsync("Read", new object[] { addr }, this.ReadOperationCompleted, userState);
    }

    private void OnReadOperationCompleted(object arg)
    {
        if (this.ReadCompleted != null)
        {
            InvokeCompletedEventArgs invokeArgs = (InvokeCompletedEventArgs)arg;
            this.ReadCompleted(this, new ReadCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }

    // ReadIOStatusReg

    [SoapDocumentMethod("http://fpga-server.example/ReadIOStatusReg", RequestNamespace = "http://fpga-server.example/", ResponseNamespace = "http://fpga-server.example/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
    public int ReadIOStatusReg()
    {
        object[] results = this.Invoke("ReadIOStatusReg", new object[0]);
        return (int)results[0];
    }

    public IAsyncResult BeginReadIOStatusReg(AsyncCallback callback, object asyncState)
    {
        return this.BeginInvoke("ReadIOStatusReg", new object[0], callback, asyncState);
    }

    public int EndReadIOStatusReg(IAsyncResult asyncResult)
    {
        object[] results = this.EndInvoke(asyncResult);
        return (int)results[0];
    }

    public void ReadIOStatusRegAsync()
    {
        this.ReadIOStatusRegAsync(null);
    }

    public void ReadIOStatusRegAsync(object userState)
    {
        if (this.ReadIOStatusRegOperationCompleted == null)
            this.ReadIOStatusRegOperationCompleted = new SendOrPostCallback(this.OnReadIOStatusRegOperationCompleted);
        this.InvokeAsync("ReadIOStatusReg", new object[0], this.ReadIOStatusRegOperationCompleted, userState);
    }

    private void OnReadIOStatusRegOperationCompleted(object arg)
    {
        if (this.ReadIOStatusRegCompleted != null)
        {
            InvokeCompletedEventArgs invokeArgs = (InvokeCompletedEventArgs)arg;
            this.ReadIOStatusRegCompleted(this, new ReadIOStatusRegCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }

    // WriteArray

    [SoapDocumentMethod("http://fpga-server.example/WriteArray", RequestNamespace = "http://fpga-server.example/", ResponseNamespace = "http://fpga-server.example/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
    public void WriteArray(string sArrayString)
    {
        this.Invoke("WriteArray", new object[] { sArrayString });
    }

    public IAsyncResult BeginWriteArray(string sArrayString, AsyncCallback callback, object asyncState)
    {
        return this.BeginInvoke("WriteArray", new object[] { sArrayString }, callback, asyncState);
    }

    public void EndWriteArray(IAsyncResult asyncResult)
    {
        this.EndInvoke(asyncResult);
    }

    public void WriteArrayAsync(string sArrayString)
    {
        this.WriteArrayAsync(sArrayString, null);
    }

    public void WriteArrayAsync(string sArrayString, object userState)
    {
        if (this.WriteArrayOperationCompleted == null)
            this.WriteArrayOperationCompleted = new SendOrPostCallback(this.OnWriteArrayOperationCompleted);
        this.InvokeAsync("WriteArray", new object[] { sArrayString }, this.WriteArrayOperationCompleted, userState);
    }

    private void OnWriteArrayOperationCompleted(object arg)
    {
        if (this.WriteArrayCompleted != null)
        {
            InvokeCompletedEventArgs invokeArgs = (InvokeCompletedEventArgs)arg;
            this.WriteArrayCompleted(this, new AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }

    // ReadArray

    [SoapDocumentMethod("http://fpga-server.example/ReadArray", RequestNamespace = "http://fpga-server.example/", ResponseNamespace = "http://fpga-server.example/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
    public string ReadArray(int length)
    {
        object[] results = this.Invoke("ReadArray", new object[] { length });
        return (string)results[0];
    }

    public IAsyncResult BeginReadArray(int length, AsyncCallback callback, object asyncState)
    {
        return this.BeginInvoke("ReadArray", new object[] { length }, callback, asyncState);
    }

    public string EndReadArray(IAsyncResult asyncResult)
    {
        object[] results = this.EndInvoke(asyncResult);
        return (string)results[0];
    }

    public void ReadArrayAsync(int length)
    {
        this.ReadArrayAsync(length, null);
    }

    public void ReadArrayAsync(int length, object userState)
    {
        if (this.ReadArrayOperationCompleted == null)
            this.ReadArrayOperationCompleted = new SendOrPostCallback(this.OnReadArrayOperationCompleted);
        this.InvokeAsync("ReadArray", new object[] { length }, this.ReadArrayOperationCompleted, userState);
    }

    private void OnReadArrayOperationCompleted(object arg)
    {
        if (this.ReadArrayCompleted != null)
        {
            InvokeCompletedEventArgs invokeArgs = (InvokeCompletedEventArgs)arg;
            this.ReadArrayCompleted(this, new ReadArrayCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
        }
    }

    public new void CancelAsync(object userState)
    {
        base.CancelAsync(userState);
    }
}

[DesignerCategory("code")]
[GeneratedCode("wsdl", "2.0.50727.3038")]
[DebuggerStepThrough]
public class HelloWorldCompletedEventArgs : AsyncCompletedEventArgs
{
    private object[] results;

    internal HelloWorldCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
        : base(exception, cancelled, userState)
    {
        this.results = results;
    }

    public string Result
    {
        get
        {
            this.RaiseExceptionIfNecessary();
            return (string)this.results[0];
        }
    }
}

[DesignerCategory("code")]
[GeneratedCode("wsdl", "2.0.50727.3038")]
[DebuggerStepThrough]
public class AttachCompletedEventArgs : AsyncCompletedEventArgs
{
    private object[] results;

    internal AttachCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
        : base(exception, cancelled, userState)
    {
        this.results = results;
    }

    public string Result
    {
        get
        {
            this.RaiseExceptionIfNecessary();
            return (string)this.results[0];
        }
    }
}

[DesignerCategory("code")]
[GeneratedCode("wsdl", "2.0.50727.3038")]
[DebuggerStepThrough]
public class ReadCompletedEventArgs : AsyncCompletedEventArgs
{
    private object[] results;

    internal ReadCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
        : base(exception, cancelled, userState)
    {
        this.results = results;
    }

    public int Result
    {
        get
        {
            this.RaiseExceptionIfNecessary();
            return (int)this.results[0];
        }
    }
}

[DesignerCategory("code")]
[GeneratedCode("wsdl", "2.0.50727.3038")]
[DebuggerStepThrough]
public class ReadIOStatusRegCompletedEventArgs : AsyncCompletedEventArgs
{
    private object[] results;

    internal ReadIOStatusRegCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
        : base(exception, cancelled, userState)
    {
        this.results = results;
    }

    public int Result
    {
        get
        {
            this.RaiseExceptionIfNecessary();
            return (int)this.results[0];
        }
    }
}

[DesignerCategory("code")]
[GeneratedCode("wsdl", "2.0.50727.3038")]
[DebuggerStepThrough]
public class ReadArrayCompletedEventArgs : AsyncCompletedEventArgs
{
    private object[] results;

    internal ReadArrayCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState)
        : base(exception, cancelled, userState)
    {
        this.results = results;
    }

    public string Result
    {
        get
        {
            this.RaiseExceptionIfNecessary();
            return (string)this.results[0];
        }
    }
}
