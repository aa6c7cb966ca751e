// A friends request is done: eData is its FriendsEventData.
public delegate void FriendsEvent(IEventData eData);
