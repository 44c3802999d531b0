/// <summary>
/// A callback that receives one UserVO and returns nothing.
/// </summary>
public delegate void EventHandlerFriend(UserVO user);
