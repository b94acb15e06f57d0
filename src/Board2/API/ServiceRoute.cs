using System.Text.Json;

namespace Board2.API;

/// <summary>
/// How a service interface is named in the API's routes, shared by the client classes and the
/// server: ITagService → "TagService", ICommentService&lt;PostComment&gt; → "CommentService-PostComment".
/// </summary>
public static class ServiceRoute
{
    public static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web);

    public static string Name(Type service)
    {
        var name = service.Name.Split('`')[0][1..];
        return service.IsGenericType ? name + "-" + string.Join("-", service.GenericTypeArguments.Select(e => e.Name)) : name;
    }
}
