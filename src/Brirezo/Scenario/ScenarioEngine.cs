namespace Brirezo.Scenario
{
    public class ScenarioEngine : UnityEngine.MonoBehaviour
    {
    }
}
