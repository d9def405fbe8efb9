/// <summary>
/// Social networks: vk has SocNetID "1", fb "2".
/// </summary>
public enum ESocNets
{
	vk,
	fb
}
