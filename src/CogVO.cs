using ProtoBuf;

namespace ProtoTest
{
	/// <summary>
	/// A cog found in a level.
	/// </summary>
	[ProtoContract]
	public class CogVO
	{
		[ProtoMember(1)] public int LevelID { get; set; }
		[ProtoMember(2)] public string Id { get; set; }

		private CogVO() { }

		public CogVO(int __levelId, string __id)
		{
			LevelID = __levelId;
			Id = __id;
		}
	}
}
