/// <summary>
/// The friend list a network reply or a downloaded photo belongs to.
/// </summary>
public enum EFriendsLists
{
	Leaderboard,
	FindedFriends,
	InvitedFriends,
	InRequests,
	OutRequests
}
