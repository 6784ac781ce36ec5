/*
 * A protobuf record of one death, listed in PlayerVO's death lists; the private constructor lets
 * the serializer create an empty instance before filling the tagged properties.
 */
using ProtoBuf;

namespace ProtoTest
{
	/// <summary>
	/// One death: where, of what, and whose.
	/// </summary>
	[ProtoContract]
	public class DeathVO
	{
		[ProtoMember(1)] public int LevelId { get; set; }
		[ProtoMember(2)] public string EnvironmentId { get; set; }
		[ProtoMember(3)] public string Cause { get; set; }
		[ProtoMember(4)] public string EntityType { get; set; }

		private DeathVO() { }

		public DeathVO(int __levelId, string __environmentId, string __cause, string __entityType)
		{
			LevelId = __levelId;
			EnvironmentId = __environmentId;
			Cause = __cause;
			EntityType = __entityType;
		}
	}
}
