/// <summary>
/// One user as a social network reports it. A struct: FBSocNetwork fills the elements of a new
/// array in place.
/// </summary>
public struct TSocUserInfo
{
    public string SocID;
    public string FirstName;
    public string LastName;
    public string Photo;
}
