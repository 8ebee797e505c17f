/*
 * Builds RpcCommand objects for item-box calls. Each method passes MethodBase.GetCurrentMethod and
 * its parameters, including defaulted ones, to the inherited GenerateCommandAuto. Defaults are
 * filled in at the call site, so an omitted confirmed, quantity or text is sent like an explicit
 * value.
 */
using System.Reflection;
using UnityEngine;
using Or;
using Or.Serialization;
using Brirezo.Core;
using Brirezo.Net;
using Brirezo.Queries;
using Brirezo.Services;

namespace Brirezo.Commands {
	public class ItemBox : Command {
		/// <summary>
		/// confirmed defaults to false and is always sent, even when the caller leaves it out.
		/// </summary>
		public static RpcCommand GetItemsAll(bool confirmed=false)
		{
			return GenerateCommandAuto(MethodBase.GetCurrentMethod(), confirmed);
		}
		public static RpcCommand GetUsableItemsAll(bool confirmed=false)
		{
			return GenerateCommandAuto(MethodBase.GetCurrentMethod(), confirmed);
		}
		
		/// <summary>
		/// item_ids and quantity go in that order. When omitted, quantity is sent as 0 rather than
		/// left out.
		/// </summary>
		public static RpcCommand Sale(int[] item_ids, int quantity=0)
		{
			return GenerateCommandAuto(MethodBase.GetCurrentMethod(), item_ids, quantity);
		}
		
		/// <summary>
		/// text is always forwarded, and its default is used when the caller gives none.
		/// </summary>
		public static RpcCommand Use(int item_id, string text="")
		{
			return GenerateCommandAuto(MethodBase.GetCurrentMethod(), item_id, text);
		}

		public static RpcCommand GetMaterialItemsAll(bool confirmed=false)
		{
			return GenerateCommandAuto(MethodBase.GetCurrentMethod(), confirmed);
		}
		
		public static RpcCommand GetSupplyItemsAll(bool confirmed=false)
		{
			return GenerateCommandAuto(MethodBase.GetCurrentMethod(), confirmed);
		}
	}
}
