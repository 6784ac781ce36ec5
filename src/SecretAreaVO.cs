using ProtoBuf;

namespace ProtoTest
{
	/// <summary>
	/// A secret area found in a level.
	/// </summary>
	[ProtoContract]
	public class SecretAreaVO
	{
		[ProtoMember(1)] public int LevelID { get; set; }
		[ProtoMember(2)] public string Id { get; set; }

		private SecretAreaVO() { }

		public SecretAreaVO(int __levelId, string __id)
		{
			LevelID = __levelId;
			Id = __id;
		}
	}
}
