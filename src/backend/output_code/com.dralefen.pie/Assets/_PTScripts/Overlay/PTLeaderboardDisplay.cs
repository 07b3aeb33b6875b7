/*
 * Shows a leaderboard page as a fixed set of cloned rows. Start clones the hidden template
 * m_NumRows times. Update refreshes the rows from the view object only when it reports a change,
 * and each frame it toggles the progress indicator on whether the data is valid. The three SetView
 * methods store the chosen view in player data and request data only when the choice differs.
 * UpdateViewButtons highlights the button for the stored view, and an error label appears when
 * valid data has no entries.
 */
using System.Collections.Generic;
using UnityEngine;

public class PTLeaderboardDisplay : MonoBehaviour
{
	public PTLeaderboardDisplayRow 	m_RowTemplate;
	public int						m_NumRows = 8;
	public float 					m_RowSpacing = 46f;
	public PTLeaderboardView		m_LBView;
	public UISprite[] 				m_aViewButtonSprites;
	public UILabel					m_ErrorLabel;
	public ProgressIndicator		m_ProgressIndicator;
	
	List<PTLeaderboardDisplayRow>	m_Rows = new List<PTLeaderboardDisplayRow>();
	
	void Start()
	{
		// The template stays hidden and only serves as the pattern; clones copy its inactive state
		// and are activated once they get data.
		m_RowTemplate.gameObject.SetActive( false );
		for( int i=0; i<m_NumRows; ++i )
		{
			// Make a clone of the Row template.
			PTLeaderboardDisplayRow newRow = (Instantiate( m_RowTemplate.gameObject ) as GameObject).GetComponent<PTLeaderboardDisplayRow>();
			m_Rows.Add( newRow );
			
			// Set it as a sibling of the original and position it below it.
			newRow.transform.parent = m_RowTemplate.transform.parent;
			newRow.transform.localScale = Vector3.one;
			newRow.transform.localRotation = Quaternion.identity;
			Vector3 position = m_RowTemplate.transform.localPosition;
			// Rows step down from the template's position. With the default spacing of 46, row 0
			// sits on the template and row 3 sits 138 units below it.
			position.y -= i * m_RowSpacing;
			newRow.transform.localPosition = position;
		}
	}
	
	// =================================================================================

	void Update()
	{
		// The indicator is optional. It shows while the view's data is not valid and hides once
		// the data is valid.
		if( m_ProgressIndicator != null )
		{
			if( m_LBView.IsDataValid() == true )
			{
				m_ProgressIndicator.Hide();
			}
			else
			{
				m_ProgressIndicator.Show();
			}
		}
		
		if( m_LBView.HasChanged() == true )
		{
			UpdateViewButtons();
		
			List<PTLeaderboardUser> data = m_LBView.GetData();
			// Rows beyond the number of entries are hidden, and entries beyond m_NumRows are not
			// shown at all.
			for( int i=0; i<m_NumRows; ++i )
			{
				if( i < data.Count )
				{
					// (i & 1) == 0 is true for rows 0, 2, 4 and so on, which the row uses to
					// alternate its background colour.
					m_Rows[i].Show( data[i], (i & 1) == 0 );
					NGUITools.SetActive( m_Rows[i].gameObject, true  );
				}
				else
				{
					NGUITools.SetActive( m_Rows[i].gameObject, false );
				}
			}

			// The no-data message appears only for valid but empty data; invalid data hides it and
			// leaves the progress indicator to show the wait.
			if( data.Count > 0 || m_LBView.IsDataValid() == false )
			{
				NGUITools.SetActive( m_ErrorLabel.gameObject, false );
			}
			else
			{
				PTLeaderboardView.EView view = GameData.GetInstance().GetPlayerData().GetSelectedLeaderboardView();
                m_ErrorLabel.text = Text.Get("LEADERBOARD_ERROR_NODATA");
				NGUITools.SetActive( m_ErrorLabel.gameObject, true );
			}
		}
	}
	
	
	void UpdateViewButtons()
	{
		PTLeaderboardView.EView view = GameData.GetInstance().GetPlayerData().GetSelectedLeaderboardView();
		// Entries 0, 1 and 2 are the MyScore, Friends and TopScores buttons, and the selected one
		// gets the white-bordered sprite, so the array needs at least three entries.
		m_aViewButtonSprites[0].spriteName = view == PTLeaderboardView.EView.MyScore 	? "PurplePanelBoxWhiteBorder" : "PurpleButtonBox";
		m_aViewButtonSprites[1].spriteName = view == PTLeaderboardView.EView.Friends 	? "PurplePanelBoxWhiteBorder" : "PurpleButtonBox";
		m_aViewButtonSprites[2].spriteName = view == PTLeaderboardView.EView.TopScores 	? "PurplePanelBoxWhiteBorder" : "PurpleButtonBox";
	}

	// =================================================================================
	
	public void SetView_TopScores()
	{
		PTLeaderboardView.EView view = GameData.GetInstance().GetPlayerData().GetSelectedLeaderboardView();
		if( view != PTLeaderboardView.EView.TopScores )
		{
			GameData.GetInstance().GetPlayerData().SetSelectedLeaderboardView( PTLeaderboardView.EView.TopScores );
			// Choosing the view that is already selected sends no request.
			m_LBView.RequestData(string.Empty);
		}
	}

	public void SetView_MyScore()
	{
		PTLeaderboardView.EView view = GameData.GetInstance().GetPlayerData().GetSelectedLeaderboardView();
		if( view != PTLeaderboardView.EView.MyScore )
		{
			GameData.GetInstance().GetPlayerData().SetSelectedLeaderboardView( PTLeaderboardView.EView.MyScore );
			m_LBView.RequestData(string.Empty);
		}
	}

	public void SetView_Friends()
	{
		PTLeaderboardView.EView view = GameData.GetInstance().GetPlayerData().GetSelectedLeaderboardView();
		if( view != PTLeaderboardView.EView.Friends )
		{
			GameData.GetInstance().GetPlayerData().SetSelectedLeaderboardView( PTLeaderboardView.EView.Friends );
			m_LBView.RequestData(string.Empty);
		}
	}
}
