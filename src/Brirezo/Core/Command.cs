/*
 * Turns a calling method into an RpcCommand. The API name is the simple name of the method's class
 * plus the method name in snake_case. The arguments pass through unchanged, with the empty
 * OnRpcSucceed and OnRpcFailed as handlers. Command classes call the MethodBase overloads with
 * MethodInfo.GetCurrentMethod(), while the obsolete overloads find the caller with StackFrame(1),
 * which names whatever method sits one frame up.
 */
using System.Reflection;
using Brirezo.Net;
using System.Text.RegularExpressions;
using Or.Serialization;
using System;
using System.Collections;
using System.Diagnostics;

namespace Brirezo.Core
{
    /// <summary>
    /// コマンドのベースクラス.
    /// </summary>
    public class Command
    {
        /// <summary>
        /// Rpc成功時の処理を作る.
        /// </summary>
        protected static void OnRpcSucceed(object result)
        {
        }

        /// <summary>
        /// Rpc成功時の処理を作る.
        /// </summary>
        protected static void OnRpcFailed(object result)
        {
        }

        /// <summary>
        /// コマンドに新にコマンドを作成する.
        /// </summary>
        /// <param name="args">使用する引数.</param>
        /// <returns>コマンド.</returns>
        [Obsolete]
        protected static RpcCommand GenerateCommandAutoSingleArgs(ArrayList args)
        {
            // Frame 1 is the direct caller, so this only names the right API when called straight
            // from the command factory method.
            var method = new StackFrame(1).GetMethod();
            var api = GetApiNameByMethod(method);
            // The ArrayList is passed as is, one RPC argument per element.
            return new RpcCommand(api, args, OnRpcSucceed, OnRpcFailed);
        }

        protected static RpcCommand GenerateCommandAutoSingleArgs(MethodBase method, ArrayList args)
        {
            var api = GetApiNameByMethod(method);
            return new RpcCommand(api, args, OnRpcSucceed, OnRpcFailed);
        }

        /// <summary>
        /// コマンドに新にコマンドを作成する.
        /// </summary>
        /// <param name="args">使用する引数.</param>
        /// <returns>コマンド.</returns>
        [Obsolete]
        protected static RpcCommand GenerateCommandAuto(params object[] args)
        {
            // Same caller lookup as above; only the argument type differs.
            var method = new StackFrame(1).GetMethod();
            var api = GetApiNameByMethod(method);
            return new RpcCommand(api, args, OnRpcSucceed, OnRpcFailed);
        }

        /// <summary>
        /// Chosen when a factory passes MethodInfo.GetCurrentMethod(), because MethodBase is a
        /// better match than the object parameter of the obsolete params overload.
        /// </summary>
        protected static RpcCommand GenerateCommandAuto(MethodBase method, params object[] args)
        {
            var api = GetApiNameByMethod(method);
            // Both handlers are the empty static methods above, so any real success handling has
            // to be added to the returned command.
            return new RpcCommand(api, args, OnRpcSucceed, OnRpcFailed);
        }

        private static string GetApiNameByMethod(MethodBase method)
        {
            // Keeps only the simple class name after the last dot, e.g.
            // "Brirezo.Commands.Territory" becomes "Territory".
            string namespaceName = method.ReflectedType.FullName;
            // When there is no dot, LastIndexOf returns -1 and the whole name is kept.
            namespaceName = namespaceName.Substring(namespaceName.LastIndexOf('.') + 1);
            // The lookbehind (?<=.) needs one character before the capital, so the first letter
            // gets no underscore. "GetLooksLevel" becomes "Get_Looks_Level" and then
            // "get_looks_level", and consecutive capitals split apart, so "GetID" would become
            // "get_i_d".
            string className = new Regex("(?<=.)([A-Z])").Replace(method.Name, "_$1").ToLower();
            // The class part keeps its casing, as in "TreasureBox.get_all".
            return namespaceName + "." + className;
        }
    }
}
