/*
 * Queues a shot that starts the playlist named PlaylistName through the static PlayPlaylistSimple,
 * with no reset callback.
 */
using ZenviRen.Sound;
using Newtonsoft.Json;

namespace ZenviRen.Cutscene.Take
{
	public class ChangePlaylist : TakeBase
	{
		[JsonProperty]
		public string PlaylistName;

		public override void CreateShots(CutsceneController controller, DialogueBase dialogue)
		{
			controller.AddShot(delegate
			{
				SoundModule.PlayPlaylistSimple(PlaylistName);
			});
		}
	}
}
