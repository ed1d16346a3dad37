/*
 * Shows the current team as a table of member rows, with the captain first, and sets up each row's
 * action buttons when it is expanded. OnTurnOn installs OnUpdateTeam as the main PlayerInfo's
 * UpdateTeamCallback and builds the list; OnTurnOff swaps in an empty callback. Each row's click
 * handler is chosen by role (captain, self or other). It toggles the expanded row through
 * PrevTweenBtn, then shows info, chat and trade buttons plus friend and blacklist buttons from the
 * player's lists. The parameterless action handlers all target PrevTweenBtn.name, the name of the
 * expanded row's object.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Zenlebex.Framework;
using Zenlebex.WB;
using OBDATEC;
using OBDATEC.Common;
using Common;
using Protocol;
using OBDATEC.ClientPlugin;
using LitJson;

public class UIObjTeamPage : UIObject 
{
	/*********
	 *  ..*...*...*...*...*...*...*...*...*...*...*...*...*...*...*...*...*.*
	 *                          public variable                              **
	 *.*..*...*...*...*...*...*...*...*...*...*...*...*...*...*...*...*...*..**
	 *********/
	public string[ ] DefaultTeamName = { "675", "676" };
	public GameObject MemberInfoPrefab;
	public UILabel MissionTitleInfo;
	public GameObject MissionTitle;
	/// <summary>
	/// Localization key for the mission title passed to TeamAndMissionTitle.
	/// </summary>
	public string MissionTitleLocalization = "579";
	public UITableController MemberInfoList;
	public AbilityDisplayer TeamAndMissionTitle;
	/// <summary>
	/// Tween of the currently expanded row, or null when none is expanded; its object name is the
	/// target player for every action button.
	/// </summary>
	public UIPlayTween PrevTweenBtn = null;
	
	// Use this for initialization
	public override void OnStart( )
	{
		base.OnStart( );
		// Both fields are looked up by fixed hierarchy path, so they replace whatever was assigned
		// in the inspector; the table must be the second child.
		MissionTitle = transform.FindChild( "LeaderInfo" ).FindChild( "title02" ).FindChild( "bk01" ).FindChild( "Label" ).gameObject;
		MemberInfoList = transform.GetChild( 1 ).GetComponent<UITableController>( );
	}
	public void OnClickCharacterInfo( )
	{
		// Like the other parameterless handlers, this assumes a row is expanded, because
		// PrevTweenBtn must be non-null.
		CharacterInfoScript.Instance.Init( PrevTweenBtn.name );
	}
	public void OnClickChat( )
	{
		Singleton<UserInputManager>.Instance.UIEvent.ChatEvent( PrevTweenBtn.name );
	}
	public void OnClickInviteFriend( )
	{
		this.OnShowSocialConfirm( PrevTweenBtn.name, PlayerInfo.SocialConfirmType.FriendConfirm );
	}
	public void OnClickRemoveFriend( )
	{
		this.OnShowSocialConfirm( PrevTweenBtn.name, PlayerInfo.SocialConfirmType.FriendDelConfirm );
	}
	public void OnClickLeaveTeam( )
	{
		this.OnShowSocialConfirm( PrevTweenBtn.name, PlayerInfo.SocialConfirmType.TeamLeaveConfirm );
	}
	public void OnClickDisposeTeam( )
	{
		this.OnShowSocialConfirm( PrevTweenBtn.name, PlayerInfo.SocialConfirmType.TeamDisposeConfirm );
	}
	public void OnClickKickTeam( )
	{
		this.OnShowSocialConfirm( PrevTweenBtn.name, PlayerInfo.SocialConfirmType.TeamKickConfirm );
	}
	public void OnClickTrade( )
	{
		// Trade does not open a confirm directly; CheckLevel gets the player's level and calls
		// OnShowSocialConfirm as its callback.
		UITransactionHelper.CheckLevel( CurrentPlayer.PlayerLevel, PrevTweenBtn.name, this.OnShowSocialConfirm );
	}
	public void OnClickAddBlackList( )
	{
		this.OnShowSocialConfirm( PrevTweenBtn.name, PlayerInfo.SocialConfirmType.BlackConfirm );
	}
	public void OnClickRemoveBlackList( )
	{
		this.OnShowSocialConfirm( PrevTweenBtn.name, PlayerInfo.SocialConfirmType.BlackDelConfirm );
	}
	
	protected override void OnTurnOn( )
	{
		base.OnTurnOn( );
		PlayerInfo Info = GetMainPlayerInfo( );
		if( Info != null )
		{
			// Assigned rather than added, so this page replaces any previous team callback, and
			// the list is built right away.
			Info.UpdateTeamCallback = this.OnUpdateTeam;
		}
		OnUpdateTeam( );
	}
	protected override void OnTurnOff( )
	{
		base.OnTurnOff( );
		PrevTweenBtn = null;
		if( MemberInfoList != null )
		{
			MemberInfoList.ClearButton( );
		}
		PlayerInfo Info = GetMainPlayerInfo( );
		if( Info != null )
		{
			// An empty delegate instead of null, so team updates after closing do nothing here
			// while the callback stays non-null.
			Info.UpdateTeamCallback = ( ) => { };
		}
	}
	/// <summary>
	/// Row handler for the player's own row when not captain; its leave button calls the
	/// parameterless OnClickLeaveTeam.
	/// </summary>
	private void OnClickLeaveTeam( GameObject btn )
	{		
		// Collapse or expand runs first; the buttons are set up even when the click collapsed the
		// row.
		OnClickInfoBtn( btn );
		TeamPlayerInfo Member = btn.GetComponent<TeamPlayerInfo>( );
		OnSetupMemberInfoBtn( Member );
		
		PlayerInfo Info = GetMainPlayerInfo( );
		// Without a PlayerInfo, only the info, chat and trade buttons remain.
		if( Info == null )
		{
			return;
		}
		OnSetupMemberSocial( Info, Member, btn.name );
		Member.OperatorBtn[(int)TeamPlayerInfo.OperatorBtnIndex.LeaveTeam].SetActive( true );
		Member.ClickBtnCallback[(int)TeamPlayerInfo.OperatorBtnIndex.LeaveTeam] = this.OnClickLeaveTeam;
	}
	/// <summary>
	/// Captain's own row reuses the LeaveTeam slot but wires it to disbanding the team.
	/// </summary>
	private void OnClickDisposeTeam( GameObject btn )
	{
		OnClickInfoBtn( btn );
		TeamPlayerInfo Member = btn.GetComponent<TeamPlayerInfo>( );
		OnSetupMemberInfoBtn( Member );
		
		PlayerInfo Info = GetMainPlayerInfo( );
		if( Info == null )
		{
			return;
		}
		OnSetupMemberSocial( Info, Member, btn.name );
		Member.OperatorBtn[(int)TeamPlayerInfo.OperatorBtnIndex.LeaveTeam].SetActive( true );
		Member.ClickBtnCallback[(int)TeamPlayerInfo.OperatorBtnIndex.LeaveTeam] = this.OnClickDisposeTeam;
	}
	/// <summary>
	/// Captain's view of another member adds a working kick button.
	/// </summary>
	private void OnClickKickMember( GameObject btn )
	{
		OnClickInfoBtn( btn );
		TeamPlayerInfo Member = btn.GetComponent<TeamPlayerInfo>( );
		OnSetupMemberInfoBtn( Member );
		
		PlayerInfo Info = GetMainPlayerInfo( );
		if( Info == null )
		{
			return;
		}
		OnSetupMemberSocial( Info, Member, btn.name );
		Member.OperatorBtn[(int)TeamPlayerInfo.OperatorBtnIndex.KickTeam].SetActive( true );
		Member.ClickBtnCallback[(int)TeamPlayerInfo.OperatorBtnIndex.KickTeam] = this.OnClickKickTeam;
	}
	/// <summary>
	/// Non-captain view of another member or the captain: the kick button is shown but disabled.
	/// </summary>
	private void OnClickNothing( GameObject btn )
	{		
		OnClickInfoBtn( btn );
		TeamPlayerInfo Member = btn.GetComponent<TeamPlayerInfo>( );
		OnSetupMemberInfoBtn( Member );
		
		PlayerInfo Info = GetMainPlayerInfo( );
		if( Info == null )
		{
			return;
		}
		OnSetupMemberSocial( Info, Member, btn.name );
		Member.OperatorBtn[(int)TeamPlayerInfo.OperatorBtnIndex.KickTeam].SetActive( true );
		Member.OperatorBtn[(int)TeamPlayerInfo.OperatorBtnIndex.KickTeam].GetComponent<UIButton>( ).isEnabled = false;
	}
	/// <summary>
	/// The loop breaks after one pass, so it acts as a null check. The result is null when there is
	/// no current component or info, or when the info is not a PlayerInfo.
	/// </summary>
	private PlayerInfo GetMainPlayerInfo( )
	{
		PlayerInfo Info = null;
		while( MainPlayerInfoComponent.Current != null && MainPlayerInfoComponent.Current.Info != null )
		{
			Info = MainPlayerInfoComponent.Current.Info as PlayerInfo;
			break;
		}
		return Info;
	}
	private void OnShowSocialConfirm( string name, PlayerInfo.SocialConfirmType type )
	{
		PlayerInfo MyPlayerInfo = GetMainPlayerInfo( );
		if( MyPlayerInfo != null )
		{
			MyPlayerInfo.OnClickInviteSocialConfirm( name, type );
		}
	}
	/// <summary>
	/// Clicking the expanded row again returns it and clears PrevTweenBtn. Clicking another row
	/// collapses the old one with Play(false), then records and positions the new one.
	/// </summary>
	private void OnClickInfoBtn( GameObject btn )
	{
		if( PrevTweenBtn != null )
		{
			if( PrevTweenBtn == btn.GetComponent<UIPlayTween>( ) )
			{
				MemberInfoList.ReturnPosition( btn.transform );
				PrevTweenBtn = null;
				return;
			}
			else
			{
				PrevTweenBtn.Play( false );
				PrevTweenBtn = null;
			}
		}
		PrevTweenBtn = btn.GetComponent<UIPlayTween>( );
		MemberInfoList.SetPosition( btn.transform );
	}
	private void OnSetupMemberInfoBtn( TeamPlayerInfo member )
	{
		// All buttons are hidden first, so each click rebuilds the row's button set from scratch.
		member.SetInvisableAllBtn( );
		member.OperatorBtn[(int)TeamPlayerInfo.OperatorBtnIndex.CharacterInfo].SetActive( true );
		member.ClickBtnCallback[(int)TeamPlayerInfo.OperatorBtnIndex.CharacterInfo] = this.OnClickCharacterInfo;
		member.OperatorBtn[(int)TeamPlayerInfo.OperatorBtnIndex.Chat].SetActive( true );
		member.ClickBtnCallback[(int)TeamPlayerInfo.OperatorBtnIndex.Chat] = this.OnClickChat;
		member.OperatorBtn[(int)TeamPlayerInfo.OperatorBtnIndex.Trade].SetActive( true );
		member.ClickBtnCallback[(int)TeamPlayerInfo.OperatorBtnIndex.Trade] = this.OnClickTrade;
	}
	private void OnSetupMemberSocial( PlayerInfo info, TeamPlayerInfo member, string memberName )
	{
		// On the player's own row, the social and trade buttons are disabled and the friend and
		// blacklist checks are skipped.
		if( info.PlayerName.CompareTo( memberName ) == 0 )
		{
			member.OperatorBtn[(int)TeamPlayerInfo.OperatorBtnIndex.InviteFriend].SetActive( true );
			member.OperatorBtn[(int)TeamPlayerInfo.OperatorBtnIndex.InviteFriend].GetComponent<UIButton>( ).isEnabled = false;
			member.OperatorBtn[(int)TeamPlayerInfo.OperatorBtnIndex.AddBlackList].SetActive( true );
			member.OperatorBtn[(int)TeamPlayerInfo.OperatorBtnIndex.AddBlackList].GetComponent<UIButton>( ).isEnabled = false;
			member.OperatorBtn[(int)TeamPlayerInfo.OperatorBtnIndex.Chat].GetComponent<UIButton>( ).isEnabled = false;
			member.OperatorBtn[(int)TeamPlayerInfo.OperatorBtnIndex.Trade].GetComponent<UIButton>( ).isEnabled = false;
			return;
		}
		// Exactly one of remove/invite friend and one of remove/add blacklist is shown, decided by
		// whether the name is in each list.
		if( info.MyFriendList.Contains( memberName ) )
		{
			member.OperatorBtn[(int)TeamPlayerInfo.OperatorBtnIndex.RemoveFriend].SetActive( true );
			member.ClickBtnCallback[(int)TeamPlayerInfo.OperatorBtnIndex.RemoveFriend] = this.OnClickRemoveFriend;
		}
		else
		{
			member.OperatorBtn[(int)TeamPlayerInfo.OperatorBtnIndex.InviteFriend].SetActive( true );
			member.ClickBtnCallback[(int)TeamPlayerInfo.OperatorBtnIndex.InviteFriend] = this.OnClickInviteFriend;
		}
		if( info.MyBlcakList.Contains( memberName ) )
		{
			member.OperatorBtn[(int)TeamPlayerInfo.OperatorBtnIndex.RemoveBlackList].SetActive( true );
			member.ClickBtnCallback[(int)TeamPlayerInfo.OperatorBtnIndex.RemoveBlackList] = this.OnClickRemoveBlackList;
		}
		else
		{
			member.OperatorBtn[(int)TeamPlayerInfo.OperatorBtnIndex.AddBlackList].SetActive( true );
			member.ClickBtnCallback[(int)TeamPlayerInfo.OperatorBtnIndex.AddBlackList] = this.OnClickAddBlackList;
		}
	}
	/// <summary>
	/// The check on this catches a destroyed component (Unity's overloaded comparison), and _turnOn
	/// skips rebuilding while the page is closed.
	/// </summary>
	private void OnUpdateTeam( )
	{
		if( this != null && this._turnOn )
		{
			PrevTweenBtn = null;
			MemberInfoList.ClearButton( );
			// The True-index title stays when there is no team data; it is replaced by the
			// False-index title once team data exists.
			TeamAndMissionTitle.Show( Localization.Get( DefaultTeamName[(int)BoolType.True] ), Localization.Get( MissionTitleLocalization ) );
			PlayerInfo Info = null;
			while( MainPlayerInfoComponent.Current != null && MainPlayerInfoComponent.Current.Info != null )
			{
				Info = MainPlayerInfoComponent.Current.Info as PlayerInfo;
				break;
			}
			if( Info == null )
			{
				return;
			}
			if( Info.TeamData == null )
			{
				return;
			}
			TeamAndMissionTitle.Show( Localization.Get( DefaultTeamName[(int)BoolType.False] ), Localization.Get( MissionTitleLocalization ) );
			// MemberData maps member names to JSON strings read by UpdateMemberInfo.
			JsonData MemberData = JsonMapper.ToObject( Info.TeamData.MemberData );
			if( BaseData<int, SceneMain>.Data.ContainsKey( Info.TeamData.MatchQuestID ) )
			{
				SceneMain MatchQuest = BaseData<int, SceneMain>.Data[Info.TeamData.MatchQuestID] as SceneMain;
				MissionTitleInfo.text = Localization.Get( MatchQuest.Name );
			}
			else
			{
				// Shown when the match quest ID has no SceneMain entry.
				MissionTitleInfo.text = Localization.Get( "215" );
			}
			bool IsCaptain = false;
			if( Info.TeamData.CaptainName.CompareTo( Info.PlayerName ) == 0 )
			{
				IsCaptain = true;
			}
			
			/* add captain */
			TeamPlayerInfo Button = null;
			// The captain's own row can disband; for everyone else the captain row is view-only.
			if( IsCaptain )
			{
				Button = MemberInfoList.AddButton( MemberInfoPrefab, OnClickDisposeTeam, Info.TeamData.CaptainName, string.Empty ).GetComponent<TeamPlayerInfo>( ) ;
			}
			else
			{
				Button = MemberInfoList.AddButton( MemberInfoPrefab, OnClickNothing, Info.TeamData.CaptainName, string.Empty ).GetComponent<TeamPlayerInfo>( ) ;
			}
			Button.OnStart( );
			Button.Label[(int)TeamPlayerInfo.LabelIndex.Leader].gameObject.SetActive( true );
			Button.Label[(int)TeamPlayerInfo.LabelIndex.Leader].text = Localization.Get( "793" );
			Button.Label[(int)TeamPlayerInfo.LabelIndex.Name].text = Info.TeamData.CaptainName; //set name
			// Fatigue (shown in the row's Channel label) starts at 0 and is overwritten only if the loop applies an online status to
			// this row.
			Button.Label[(int)TeamPlayerInfo.LabelIndex.Channel].text = Localization.Get( "333" ) + " 0"; //set fatigue
			// The captain row is filled before the loop. When the loop reaches the captain's name
			// it adds no row, so Button still refers to the captain row and receives the captain's
			// status and fatigue.
			UpdateMemberInfo( Button, MemberData );
			var itMember = Info.TeamData.MemberList.GetEnumerator( );
			var itOnline = Info.TeamData.OnlineList.GetEnumerator( );
			var itFlow = Info.TeamData.FlowList.GetEnumerator( );
			// Member, online and flow lists are stepped in lockstep, so they must share order and
			// length. Example: members [A (captain), B], online [1, 0], flow [5, 0] give captain A
			// "Online" with fatigue 5, and a new row B shown "Offline" with the channel label
			// hidden.
			while( itMember.MoveNext( ) )
			{
				itOnline.MoveNext( );
				itFlow.MoveNext( );
				if( itMember.Current.CompareTo( Info.TeamData.CaptainName ) != 0 )
				{
					/* add team member */
					if( IsCaptain )
					{
						Button = MemberInfoList.AddButton( MemberInfoPrefab, OnClickKickMember, itMember.Current, string.Empty ).GetComponent<TeamPlayerInfo>( );
					}
					else if( itMember.Current.CompareTo( Info.PlayerName ) == 0 )
					{
						Button = MemberInfoList.AddButton( MemberInfoPrefab, OnClickLeaveTeam, itMember.Current, string.Empty ).GetComponent<TeamPlayerInfo>( );
					}
					else
					{
						Button = MemberInfoList.AddButton( MemberInfoPrefab, OnClickNothing, itMember.Current, string.Empty ).GetComponent<TeamPlayerInfo>( );
					}
					Button.OnStart( );
					Button.Label[(int)TeamPlayerInfo.LabelIndex.Leader].gameObject.SetActive( false );
					Button.Label[(int)TeamPlayerInfo.LabelIndex.Name].text = itMember.Current; //set name
				}
				// Only the value 1 counts as online; any other value is shown as offline.
				if( itOnline.Current == 1 )
				{
					Button.Label[(int)TeamPlayerInfo.LabelIndex.Online].text = "Online"; //set Status
					Button.Label[(int)TeamPlayerInfo.LabelIndex.Channel].gameObject.SetActive( true );
					Button.Label[(int)TeamPlayerInfo.LabelIndex.Channel].text = Localization.Get( "333" ) + " " + itFlow.Current.ToString( ); //set fatigue
				}
				else
				{
					Button.Label[(int)TeamPlayerInfo.LabelIndex.Online].text = "Offline"; //set Status
					Button.Label[(int)TeamPlayerInfo.LabelIndex.Channel].gameObject.SetActive( false );
				}
				UpdateMemberInfo( Button, MemberData );
			}
			// Rows are laid out once, after all of them have been added.
			MemberInfoList.Reposition( );
		}
	}
	/// <summary>
	/// Looks up the row by its object name in the parsed member data and skips rows without an
	/// entry. Level and Class must be JSON ints; Class 1 picks the light career icon, any other
	/// value picks the dark one.
	/// </summary>
	private void UpdateMemberInfo( TeamPlayerInfo memberInfo, JsonData data )
	{
		var IData = data as System.Collections.IDictionary;
		if( memberInfo == null || IData == null || !IData.Contains( memberInfo.name ) )
		{
			return;
		}
		JsonData CharInfo = JsonMapper.ToObject( (string)data[memberInfo.name] );
		memberInfo.Label[(int)TeamPlayerInfo.LabelIndex.LVValue].text = ( (int)CharInfo["Level"] ).ToString( ); //set Level
		if( (int)CharInfo["Class"] == 1 )
		{
			memberInfo.Job.spriteName = _careerIconNameLight;
		}
		else
		{
			memberInfo.Job.spriteName = _careerIconNameDark;
		}
	}
}
