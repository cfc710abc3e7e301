/*
 * Draws one row of the grade list: the member's card, name and level, plus a grade button that
 * opens a MemberGradePopup for that member. The static fields are shared by every row. They hold
 * the viewer's own data and the row that currently shows Leader, and GuildGradePopup resets them
 * before each fill. Setting a row to Leader switches any other row marked Leader to Member, in
 * both its label and its data.
 */
using Melvezo;
using UnityEngine;
using UnityEngine.UI;
using ZenviRen.UI;
using static ZenviRen.Data.DB;
using ZenviRen.Localization;

namespace ZenviRen.UI.Guild
{
    public class GuildGradeScrollItem : ScrollItem
	{
		public static GuildMemberScrollData MyData;
		public static GuildMemberScrollData MasterData;
		public static GuildGradeScrollItem MasterItem;

		[SceneObject("./CARD_Compact")]
		CardView cardView;
		[SceneObject("./CharacterName")]
		Text nameText;
		[SceneObject("./Text_LV")]
		Text levelText;
		[SceneObject("./GradeButton")]
		Button gradeButton;
		[SceneObject("./GradeButton/Text")]
		Text gradeText;
		[SceneObject("./GradePopupRoot")]
		Transform popupRoot;

		GuildMemberScrollData memberData;

		protected override void Awake()
		{
			base.Awake();

			gradeButton.onClick.AddListener(() =>
			{
				var msg = new MemberGradePopup.Show();
				msg.MemberData = memberData;
				msg.PopupRoot = popupRoot;
				msg.MyData = MyData;
				msg.Dispatch();
			});
		}

		public override void SetData(IScrollItemData data)
		{
			memberData = data as GuildMemberScrollData;

			// The card is only updated when an image key exists and the repository returns data
			// for it; otherwise cardView is left as it was.
			if(!memberData.CharacterImg.IsNullOrEmpty())
			{
				var cardData = CardDataRepository.GetCardData(memberData.CharacterImg);
				if(cardData != null)
				{
					cardView.Set(cardData);
				}
			}
            nameText.CheckDefaultFont().text = memberData.CharacterName;
			levelText.CheckDefaultFont().text = string.Format("Lv.{0}", memberData.Level);

			SwitchGrade(memberData.Grade);
		}

		void SwitchGrade(Grade grade)
		{
			if(grade == Grade.Leader)
			{
				// Demotes the previous Leader row. The row is switched to Member on screen, and
				// the shared MasterData is also set to Member, so only one row keeps Leader.
				if(MasterItem != null && MasterItem != this)
				{
					MasterItem.SwitchGrade(Grade.Member);
					MasterData.Grade = Grade.Member;
				}

				MasterItem = this;
				MasterData = MasterItem.memberData;
			}

			// The button is enabled only when this row's grade is strictly less than the viewer's
			// in the Grade enum order, so a row of equal grade is not interactive.
			gradeButton.interactable = grade < MyData.Grade;

			switch (grade)
			{
				case Grade.Leader:
					gradeText.SetTextTranslator("Text/Guild/Grade/Leader");
					break;
				case Grade.CoLeader:
					gradeText.SetTextTranslator("Text/Guild/Grade/CoLeader");
					break;
				case Grade.Elder:
					gradeText.SetTextTranslator("Text/Guild/Grade/Elder");
					break;
				case Grade.Member:
					gradeText.SetTextTranslator("Text/Guild/Grade/Member");
					break;
				// Any other grade leaves gradeText unchanged.
				default:
					break;
			}
		}
	}
}
