using System;
using System.Threading;
using System.Windows.Forms;

/// <summary>
/// Fetches the update record of a product from the update server (the address is the
/// UpdateServerAddress setting) on a worker thread, and hands the response or the error to the
/// completed handlers on the thread of the given control.
/// </summary>
internal sealed class UpdateDialog2 {
    private readonly Control control;
    private HttpClientHelper.ProxySettings proxy;
    private string productName;
    private UpdateDialogHandler completed;

    internal UpdateDialog2(Control control) {
        this.control = control;
    }

    internal void SetProxy(HttpClientHelper.ProxySettings proxy) {
        this.proxy = proxy;
    }

    internal void SetProductName(string productName) {
        this.productName = productName;
    }

    internal void AddCompletedHandler(UpdateDialogHandler handler) {
        completed += handler;
    }

    internal void Start() {
        string url = WiiMouse.Properties.Settings.Default.UpdateServerAddress;
        HttpClientHelper.FormParameters query = new HttpClientHelper.FormParameters();
        query.Add("product", productName);
        ThreadPool.QueueUserWorkItem(delegate {
            HttpClientHelper.ResponseBuffer response = null;
            Exception error = null;
            try {
                response = HttpClientHelper.SendRequestWithForm(proxy, url, query);
            } catch (Exception e) {
                error = e;
            }
            control.BeginInvoke(completed, this, response, error);
        });
    }

    internal delegate void UpdateDialogHandler(UpdateDialog2 dialog, HttpClientHelper.ResponseBuffer response, Exception error);
}
