/*
 * JSON response shape holding a single connected flag.
 */
namespace ScanApp.Model.Response;

public class ConnectedModel
{
    public bool connected { get; set; }
}
