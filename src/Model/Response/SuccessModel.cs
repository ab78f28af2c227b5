/*
 * Response body carrying only a success flag for an operation.
 */
namespace ScanApp.Model.Response;

public class SuccessModel
{
    public bool Success { get; set; }
}
