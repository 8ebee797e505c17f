/*
 * Static factories that build RpcCommand objects for one event's conquest calls. Each method
 * passes its own reflection info from MethodBase.GetCurrentMethod to the inherited
 * GenerateCommandAuto, along with its parameters in declared order, and returns the command
 * unchanged. No state is kept and no input is checked.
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
    public class Event16052701 : Command {
        public static RpcCommand Get()
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod ());
        }

        /// <summary>
        /// The card id array is forwarded as a single argument of long ids, so a null or empty
        /// array passes through untouched.
        /// </summary>
        public static RpcCommand Assign(long[] cardSeqIds)
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod (), cardSeqIds);
        }

        public static RpcCommand EnterConquest(long[] cardSeqIds)
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod (), cardSeqIds);
        }

        /// <summary>
        /// SuspendConquest and FinishConquest pass an explicit empty object array, so no values go
        /// along with the method info.
        /// </summary>
        public static RpcCommand SuspendConquest()
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod (), new object[] {});
        }

        public static RpcCommand FinishConquest()
        {
            return GenerateCommandAuto (System.Reflection.MethodBase.GetCurrentMethod (), new object[] {});
        }
    }
}
