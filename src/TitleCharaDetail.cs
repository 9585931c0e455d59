/*
 * Fills the character detail panel with text from TitleCharaInfoMan and wires the voice icon to
 * play that character's voices one after another on each tap.
 */
using UnityEngine.UI;

public class TitleCharaDetail : UIMonoBehaviour 
{
	private int _LoopCount = 0;

	public void Setup( UIDef.Chara chara )
	{
		var data = Singleton<TitleCharaInfoMan>.Ins.GetData(chara) ;

		var name = this.GetDeepChildComponent<Text>( "Detail/MainTable/Cell1/Name" ) ;
		name.text = data.Name ;

		var cv_name = this.GetDeepChildComponent<Text>( "Detail/MainTable/Cell2/CVName" ) ;
		cv_name.text = data.CVName ;

		var story1 = this.GetDeepChildComponent<Text>( "Detail/MainTable/Cell3/TextB" ) ;
		story1.text = data.StoryTitle ;

		var story2 = this.GetDeepChildComponent<Text>( "Detail/MainTable/Cell3/TextN" ) ;
		story2.text = data.StorySub ;
		
		var hobby = this.GetDeepChildComponent<Text>( "Detail/MainTable/Cell4/TextN" ) ;
		hobby.text = data.Personality;

		var genre1 = this.GetDeepChildComponent<Text>( "Detail/MainTable/Cell5/Line1/Text" ) ;
		// GenreList must have at least three entries, because indices 0 to 2 are read directly.
		genre1.text = data.GenreList[0] ;

		var genre2 = this.GetDeepChildComponent<Text>( "Detail/MainTable/Cell5/Line2/Text" ) ;
		genre2.text = data.GenreList[1] ;

		var genre3 = this.GetDeepChildComponent<Text>( "Detail/MainTable/Cell5/Line3/Text" ) ;
		genre3.text = data.GenreList[2] ;

		// ボイス再生
		var btn = this.GetDeepChildComponent<Button>( "Detail/MainTable/Cell2/VoiceIcon") ;
		// Existing listeners are removed first, so calling Setup again does not stack several
		// voice handlers on one tap.
		btn.onClick.RemoveAllListeners() ;
		btn.onClick.AddListener(() =>
		{
			// _LoopCount lives on the component and Setup never resets it, so the voice order
			// carries over between Setup calls. Its next value is computed by MyMath.Wrap with
			// bounds 0 and the VoiceList count.
			SoundMan.RequestVoice( data.VoiceList[_LoopCount] ) ;
			_LoopCount = MyMath.Wrap( _LoopCount + 1, 0, data.VoiceList.Count ) ;
		} ) ;
	}
}
