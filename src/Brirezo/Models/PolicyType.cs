/*
 * Reads one policy type's number, name and description from a JSON dictionary; each of the three
 * keys is required.
 */
using Or.Serialization;

using Brirezo.Core;

namespace Brirezo.Models {
    public class PolicyType : Model {

        public int policyType { get; private set; }
        public string policyName { get; private set; }
        public string description { get; private set; }

        public PolicyType(JsonDictionary raw)
            : base(raw)
        {
        }

        protected override void Initialize(JsonDictionary raw)
        {
            policyType = (int)raw["policy_type"];
            policyName = (string)raw["policy_name"];
            description = (string)raw["description"];
        }

    }

}
