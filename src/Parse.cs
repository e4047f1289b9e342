using LitJson;

/// <summary>
/// One piece of a server reply, filled by libs.util.Json.parse in the order ret, op, version,
/// unixtime, msg. An op it could not read stays empty, so the callers' op checks pass the piece by.
/// </summary>
public class Parse
{
    public int ret;
    public string op = "";
    public string version;
    public long unixtime;
    public JsonData msg;
}
