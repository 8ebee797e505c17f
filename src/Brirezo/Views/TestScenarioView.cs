/*
 * An empty view class with only a default constructor and no members of its own.
 */
using Brirezo.Battle.Extensions;
using Brirezo.Commands;
using Brirezo.Core;
using Or.Serialization;
using UnityEngine;

namespace Brirezo.Views
{
    public class TestScenarioView : Brirezo.Core.View
    {
        public TestScenarioView()
        {
        }
    }
}
