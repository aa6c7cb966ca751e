// Marks the components that make a web request (UnityUrlRequest, FriendsHTTPRequest); nothing calls them through it.
public interface IUrlRequest
{
}
