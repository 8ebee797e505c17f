/*
 * Holds one job rank's master data read from a JSON dictionary and finds the next rank of the same
 * job through the master data service. Initialize needs all six keys to be present. GetNextJob
 * needs the container to hold a MasterService.
 */
using UnityEngine;
using Or.DI;
using Or.Serialization;
using Brirezo.Core;
using Brirezo.Services;
using Brirezo.Queries;

namespace Brirezo.Models {
    public class Job : Model {

        public long jobId { get; private set; }
        public long jobRank { get; private set; }
        public string jobName { get; private set; }
        public long priceItemImageId { get; private set; }
        public string priceItemName { get; private set; }
        public int priceItemQuantity { get; private set; }

        /// <summary>
        /// Looks up the same job one rank higher, with both ids narrowed to int; for job 3 at rank
        /// 2 it asks Jobs for (3, 3).
        /// </summary>
        public Job GetNextJob()
        {
            var service = Container.Get<MasterService>();
            return service.Get<Jobs>().Get((int)jobId, (int)(jobRank + 1));
        }

        public Job(JsonDictionary raw)
            : base(raw)
        {
        }

        protected override void Initialize(JsonDictionary raw)
        {
            jobId = (long)raw["job_id"];
            jobRank = (long)raw["job_rank"];
            jobName = (string)raw["job_name"];
            priceItemImageId = (long)raw["price_item_image_id"];
            priceItemName = (string)raw["price_item_name"];
            priceItemQuantity = (int)raw["price_item_quantity"];
        }

    }

}
