/// <summary>
/// Plain data record: a guid string, two flags, a length and a byte array.
/// </summary>
public class ItemThumb
{
    public string guid;
    public bool is_local;
    public bool is_app_resource;
    public int length;
    public byte[] dataptr;
}
