/// <summary>
/// The apps a share goes to; none opens the system chooser.
/// </summary>
public enum ShareTypes
{
    none,
    whatsapp,
    facebook,
    sharechat
}
