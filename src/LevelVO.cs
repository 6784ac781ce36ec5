/*
 * A protobuf record naming a level by id and environment id, as listed in
 * PlayerVO.LevelsCompleted.
 */
using ProtoBuf;

namespace ProtoTest
{
	[ProtoContract]
	public class LevelVO
	{
		[ProtoMember(1)] public int Id { get; set; }
		[ProtoMember(2)] public string EnvironmentId { get; set; }

		private LevelVO() { }

		public LevelVO(int __id, string __environmentId)
		{
			Id = __id;
			EnvironmentId = __environmentId;
		}
	}
}
