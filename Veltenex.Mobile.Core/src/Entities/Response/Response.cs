/*
 * Wraps returned data of type T with a status code and message, with Meta created up front.
 */
namespace Veltenex.Mobile.Core.Entities.Response;

public class Response<T>
{
    public Response()
    {
        Meta = new Metadata();
    }
    public Metadata Meta { get; set; }
    public T Data { get; set; }
}

public class Metadata
{
    public int Code { get; set; }
    public string Message { get; set; }
}
