/*
 * Command that logs its creation and finishes as soon as it is initialized, doing nothing else.
 */
using UnityEngine;
using System;
using Brirezo.Battle.Core;
using Random = UnityEngine.Random;

namespace Brirezo.Battle.Commands {
    public class CommandEscape : Core.Command {
        public CommandEscape(Or.Serialization.JsonDictionary raw) : base(raw) {
            Debug.Log("CommandEscape");
        }

        protected override void OnDispose() {
        }

        protected override void OnInitialize() {
            Finish();
        }
    }
}
