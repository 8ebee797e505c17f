/*
 * Static factories for another event's conquest calls, with the same five methods and argument
 * shapes as Event16052701. Each method passes MethodBase.GetCurrentMethod and its parameters to
 * the inherited GenerateCommandAuto and returns the command as built.
 */
using System.Reflection;
using UnityEngine;
using Brirezo.Core;
using Brirezo.Net;
using Brirezo.Queries;
using Brirezo.Services;
using Or;
using Or.Serialization;

namespace Brirezo.Commands {
    public class Event16122801 : Command {
        public static RpcCommand Get()
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod());
        }

        /// <summary>
        /// Card ids are longs and go as one array, with no null or length check.
        /// </summary>
        public static RpcCommand Assign(long[] cardSeqIds)
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod(), cardSeqIds);
        }

        public static RpcCommand EnterConquest(long[] cardSeqIds)
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod(), cardSeqIds);
        }

        /// <summary>
        /// An explicit empty object array means no values accompany the method info.
        /// </summary>
        public static RpcCommand SuspendConquest()
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod(), new object[] {});
        }

        public static RpcCommand FinishConquest()
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod(), new object[] {});
        }
    }
}
