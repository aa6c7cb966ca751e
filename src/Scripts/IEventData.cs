// Marks what a friends request hands its listeners (FriendsEventData); nothing reads it through this type.
public interface IEventData
{
}
