/*
 * Reads a location's area id, location id and name from a JSON dictionary; all three keys must be
 * present with the cast types.
 */
using UnityEngine;
using Or.DI;
using Or.Serialization;
using Brirezo.Core;
using Brirezo.Services;
using Brirezo.Queries;

namespace Brirezo.Models {
    public class Location : Model {

        public int areaId { get; private set; }
        public int locationId { get; private set; }
        public string locationName { get; private set; }

        public Location(JsonDictionary raw)
            : base(raw)
        {
        }

        protected override void Initialize(JsonDictionary raw)
        {
            areaId = (int)raw["area_id"];
            locationId = (int)raw["location_id"];
            locationName = (string)raw["location_name"];
        }
    }

}
