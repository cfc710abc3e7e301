/*
 * Exposes one fixed read-only string constant as RPCHash.Value.
 */
using Newtonsoft.Json;

namespace ZenviRen.Protocol
{
	public static class RPCHash
	{
		public static readonly string Value = "917B24A3";
	}
}
