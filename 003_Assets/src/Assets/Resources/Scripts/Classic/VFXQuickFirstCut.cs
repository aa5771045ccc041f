// The first-cut VFX of Quick mode (EE): flies from the cut token to the attacker's first home cell, which it opens.
namespace EE
{
    public class VFXQuickFirstCut : VFXMoveToTarget
    {
    }
}
