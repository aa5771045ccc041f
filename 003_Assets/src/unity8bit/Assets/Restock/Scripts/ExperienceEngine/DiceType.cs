// The dice skins (EE) the player can choose; the code names none, so only the default one is declared.
namespace EE
{
    public enum DiceType
    {
        Default
    }
}
