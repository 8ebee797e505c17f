// Stand-in for the DOTween library (DG.Tweening). src/ has `using DG.Tweening;` in 34 files but
// calls no member of it, so only the namespace exists here, held by its entry class.
namespace DG.Tweening
{
    public static class DOTween { }
}
