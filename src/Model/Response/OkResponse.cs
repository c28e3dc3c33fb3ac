/*
 * Empty payload type, used as BaseResponse data when a reply's content is not read.
 */
namespace TellaRa.Model.Response
{
    public class OkResponse
    {
    }
}
