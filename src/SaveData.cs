/// <summary>
/// An empty public class that declares no members of any kind.
/// </summary>
public class SaveData
{
}
