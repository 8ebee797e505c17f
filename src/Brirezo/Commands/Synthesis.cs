/*
 * Builds the synthesis RPC commands. Simulate and Synthesize take the same card sequence id and
 * material id array, passed in that order.
 */
using System.Reflection;
using Brirezo.Core;
using Brirezo.Net;

namespace Brirezo.Commands
{
    public class Synthesis : Command
    {
        public static RpcCommand Simulate(long cardSeqId, long[] materialCardSeqIds) { return GenerateCommandAuto(MethodBase.GetCurrentMethod(), cardSeqId, materialCardSeqIds); }
        public static RpcCommand Synthesize(long cardSeqId, long[] materialCardSeqIds) { return GenerateCommandAuto(MethodBase.GetCurrentMethod(), cardSeqId, materialCardSeqIds); }
    }
}
