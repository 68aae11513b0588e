/// <summary>
/// The part of a friend row that marks it invited: the invite button is greyed out and takes no
/// more presses.
/// </summary>
public partial class FriendItem
{
	public void SetInviteDone()
	{
		doneInvite = true;
		m_InviteBtn.isEnabled = false;
	}
}
