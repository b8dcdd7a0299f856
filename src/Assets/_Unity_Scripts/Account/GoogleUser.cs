/// <summary>
/// The Google profile of the signed-in user.
/// </summary>
public class GoogleUser
{
    public GoogleUser(string name, string link)
    {
        Name = name;
        Link = link;
    }

    public string Link { get; private set; }
    public string Name { get; private set; }
}
