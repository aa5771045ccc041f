/// <summary>
/// A class whose only member is a parameterless constructor with an empty body.
/// </summary>
public class SROptions
{
    public SROptions()
    {

    }
}
