/*
 * Runs a player profile screen that shows the level medal and rank, a column of stat rows cloned
 * from a hidden template, a cycling avatar picker and an editable display name. Enter records the
 * saved avatar and the avatar count, then calls Refresh. Process calls RefreshUserName on every
 * step, so the name field follows login state and the back end's current name. m_DisplayName
 * caches the last name copied from the back end. Renames are checked for length and against a
 * substring list before a change request is sent, and an avatar change is saved only through
 * OkButtonPressed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIScreen_PlayerProfile : UIScreen
{
    public LevelUpScreenMedal m_Medal;
    public UILabel m_RankLabel;
    public UILabel m_RankNameLabel;
    public GameObject m_NameChangeGroup;
    public GameObject m_NameChangeOfflineError;
    public UILabel m_NameEditLabel;
    public UIInput m_NameInput;
    public UITexture m_AvatarTexture;
    /// <summary>
    /// Last display name copied from the back end; setting it to empty makes the next
    /// RefreshUserName copy the name into the label and input again, overwriting any unsubmitted
    /// edit.
    /// </summary>
    protected string m_DisplayName;

    public PTPlayerProfileStatsRow m_StatRowTemplate;
    /// <summary>
    /// Local-space gap between stat rows; with the default 40, row 2 sits 80 units below the
    /// template.
    /// </summary>
    public float m_RowSpacing = 40.0f;
    /// <summary>
    /// Filled on the first Refresh and reused afterwards, so the number of rows is fixed by the
    /// stat count at that first call.
    /// </summary>
    private List<PTPlayerProfileStatsRow> m_aStatRows = new List<PTPlayerProfileStatsRow>();

    /// <summary>
    /// m_iAvatarPrev is the saved choice captured in Enter, m_iAvatar the one currently shown, and
    /// m_iNumAvatars the bound the picker wraps around.
    /// </summary>
    int m_iAvatarPrev;
    int m_iAvatar;
    int m_iNumAvatars;

    /// <summary>
    /// Lowercase fragments matched by containment against a name that has been lowercased and
    /// stripped of spaces, so an entry matches anywhere inside a longer word.
    /// </summary>
    private static string[] s_aProfanities = new string[]{
        "shit", "shlt",
        "piss",
        "fuck", "fuk", "fvck", "fcuk", "fck", "phuck", "phuk",
        "cunt", "kunt", "qunt",
        "twat",
        "arse",
        "cock", "cokk", "kokk", "kock",
        "dick", "dik",
        "nigger",
        "coq",
        "nigga",
        "nignog",
        "negro",
        "paki",
        "spacker", "spacka",
        "bollock",
        "rape", "rapist", "raype",
        "tard",
        "boob",
        "bugger",
        "butts",
        "clit",
        "penis",
        "vagin",
        "vulva",
        "dildo",
        "gay",
        "fags",
        "faggot",
        "felch",
        "retard",
        "tits",
        "jiz",
        "wang",
        "xxx",
        "shiz",
        "lesbi", "lesbo",
        "muff",
        "nazi",
        "queef",
        "queer",
        "shag",
        "wank",
        "twunt",
        "orgasm",
        "minge",
        "pussy",
        "homo",
        "anal", "anus",
        "testic",
        "sucker",
        "whor",
        "bastard",
        "sex",
        "transves",
        "sphincter",
        "spick",
        "sperm",
        "sodom",
        "scrotum",
        "phuck", "phuk",
        "paedo",
        "milf",
        "lez",
        "labia",
        "frigg",
        "felch",
        "fellat",
        "skank", "skanq",
        "slut", "slag",
        "blowjob",
        "rimjob",
        "cunnilingus", "kunnilingus",
        "masturba", "masterba",
        "tosser",
        "chink",
        "jew",
        "mofo",
        "prick",
        "hentai",
        "yaoi",
        "yuri",
        "shotakon", "shotokon",
        "porn",
        "weed",
        "dope",
        "coke",
        "cocaine",
        "heroin",
        "smack",
        "cannabis",
        "bong",
        "lsd",
        "mong",
        "wog",
        "towelhead",
        "cums", "cumming",
        "pube", "pubic",
        "sixtynin",
        "lemonpart",
        "goatse",
        "onecup",
        "bitch",
        "genital",
        "jihad",
        "tittie",
        "getlaid", "gotlaid",
        "pedo",
        "vagyn",
        "barstud", "bastud", "basturd",
        "cumdumpster", "cumdumster", "cumdumsta", "cumdumpsta",
        "kumdumpster", "kumdumster", "kumdumsta", "kumdumpsta",
        "qumdumpster", "qumdumster", "qumdumsta", "qumdumpsta",
        "cumshot", "kumshot", "qumshot",
        "touchingcloth", "touchincloth",
        "golliwog",
        "prostitute",
        "ballbag", "ballsack", "ballsaq", "ballsak",
        "blackie", "blacky",
        "copulat",
        "deepthroat", "deepfroat", "deepfrout",
        "doggyst",
        "dyke",
        "ejacu", "ejaku",
        "erotic", "erotik",
        "fanny",
        "foreskin",
        "frott",
        "fudgepa", "fudjpa",
        "gtfo",
        "handjob",
        "schisse",
        "merde",
        "abortion", "arboshun",
        "discharge",
        "fistin",
        "doggin",
        "whitestain",
        "prik",
        "babyki", "childki",
        "babymu", "childmu",
        "babysl", "childsl",
        "deathto",
        "murderall", "murderthe",
        "insideher", "insidehim",
        "inysdeher", "insydehim",
        "insideyou", "insydeyou",
        "vibrat",
        "jerkoff", "jergoff", "jurkoff", "jackoff", "jakoff", "jaqoff",
        "biatch",
        "beeyotch",
        "boner",
        "hardon",
        "erection", "erektion", "ericshun", "erekshun",
        "cameltoe", "kameltoe",
        "girlongirl", "girltogirl",
        "boyonboy", "boytoboy",
        "guyonguy", "guytoguy",
        "manonman", "mantoman",
        "womanonwoman", "womantowoman",
        "clevelandst", "cleavelandst", "kleavelandst", "kleveland",
        "defecat",
        "faeces", "feces", "fecal",
        "fetish",
        "gangbang",
        "ghey",
        "knobface", "knobba", "knobend", "knobber",
        "nobface", "nobba", "nobend", "nobber",
        "urinat",
        "condom", "kondom", "rubberjo", "rubbajo",
        "kkk", "kuklux",
        "flaccid", "flacid", "flassid", "flasid",
        "necrophil", "necrofil", "nekrophil", "nekrofil", "neckrophil", "neckrofil",
        "nympho",
        "oral",
        "perv",
        "racism", "racist",
        "rustytru", "rustytro",
        "roofie",
        "rumpranger",
        "scatalo",
        "stiffy",
        "flange",
        "gook",
        "nonce",
        "spunk",
        "coon",
        "fornicate",
        "smegma",
        "bewb",
        "fagz", "faggut",
        "gynaec",
        "viagra",
        "touchcloth",
        "scatolo", "ganbang",
        "semen", "seamen",
        "kumming",
        "beaner", "beaney", "beany",
        "christkiller", "christkilla", "khristkilla", "khristkiller",
        "dothead",
        "gringo",
        "honky",
        "pecker", "pecka", "pekker", "pekka",
        "porchmonkey",
        "spigotty",
        "wigger", "wigga",
        "syxtynin", "syxtynyn", "sixtynyn",
        "kanabis", "canabis", "kannabis", "cannabys", "kannabys", "canabys", "kanabys",
        "stillbi", "stillbo", "styllbi", "styllbo",
        "carpetli", "carputli",
        "cum", "kum", "qum",
        "tosspot", "tosshead", "tossa", "tossuh",
        "raghead", "porksword",
        "creampie",
        "johnthomas",
        "schlong", "shlong",
        "mimsy",
        "gash",
        "spaz", "spastic", "spassa", "spassuh",
        "cripple", "kripple",
        "cleavage",
        "zyklon",
        "holocaust", "holokaust", "holacaust", "holakaust",
        "finalsolu",
        "haji",
        "kiddyfid", "kiddyfyd", "kyddyfid", "kyddyfyd",
        "moobs",
        "rugmunc", "rugmunsh",
        "beejay",
        "genderbend", "gendabend",
        "enema",
        "cancer",
        "kike", "heeb",
        "wombpunch", "wombkick", "woompunch", "woomkick",
        "poo",
        "nob",
        "cvnt", "qvnt", "kvnt",
        };


    public void Refresh()
    {
        GameDataPlayer gameDataPlayer = GameData.GetInstance().GetPlayerData();

        int iLevel = gameDataPlayer.GetCurrentLevel();
        // The shown rank is the stored level plus one, so a level of 4 displays as 5 on both the
        // medal and the label.
        m_Medal.Setup(iLevel + 1, true);
        m_RankLabel.text = (iLevel + 1).ToString();
        m_RankNameLabel.text = gameDataPlayer.GetCurrentRank();

        // Clearing the cache forces RefreshUserName to reload the back-end name into the label and
        // input.
        m_DisplayName = string.Empty;
        RefreshUserName();

        // Stats are recomputed before GetStats so the rows show current values.
        GameData.GetInstance().GetPlayerStats().UpdateStats();

        GameDataPlayerStat[] aStats = GameData.GetInstance().GetPlayerStats().GetStats();
        if (m_aStatRows.Count == 0)
        {
            // The template stays hidden and only serves as the parent and position reference for
            // its clones.
            m_StatRowTemplate.gameObject.SetActive(false);
            for (int nRow = 0; nRow < aStats.Length; ++nRow)
            {
                var newRow = Instantiate(m_StatRowTemplate.gameObject) as GameObject;
                PTPlayerProfileStatsRow rowObj = newRow.GetComponent<PTPlayerProfileStatsRow>();
                m_aStatRows.Add(rowObj);
                // Assigning transform.parent keeps the world transform, so local scale and
                // rotation are reset to match the panel afterwards.
                rowObj.transform.parent = m_StatRowTemplate.transform.parent;
                rowObj.transform.localScale = Vector3.one;
                rowObj.transform.localRotation = Quaternion.identity;
                Vector3 v3 = m_StatRowTemplate.transform.localPosition;
                v3.y -= nRow * m_RowSpacing;
                rowObj.transform.localPosition = v3;
            }
        }
        for (int nRow = 0; nRow < m_aStatRows.Count; ++nRow)
        {
            NGUITools.SetActive(m_aStatRows[nRow].gameObject, true);
            // (nRow & 1) == 0 is true for rows 0, 2, 4 and so on, giving Show an alternating flag.
            m_aStatRows[nRow].Show(aStats[nRow], (nRow & 1) == 0);
        }

        // Shows the locally picked avatar, which may differ from the saved one until OK is
        // pressed.
        RefreshAvatar();
    }

    public override void Process(float fTimeStep)
    {
        RefreshUserName();
    }

    /// <summary>
    /// The name is copied from the back end only when it has changed, so per-step polling does not
    /// wipe what the player is typing. Only while logged in does the label show validity colours:
    /// white if the input matches the saved name, cyan if the edited name is long enough, red if it
    /// is too short. The blocklist is skipped here.
    /// </summary>
    private void RefreshUserName()
    {
        if (PTBackEnd.IsLoggedIn())
        {
            if (m_DisplayName != PTBackEnd.GetUserDisplayName())
            {
                m_DisplayName = PTBackEnd.GetUserDisplayName();
                m_NameEditLabel.text = m_DisplayName;
                m_NameInput.value = m_DisplayName;
            }

            // The group and offline error are toggled only on a change of state, not on every
            // step.
            if (!m_NameChangeGroup.activeInHierarchy)
            {
                NGUITools.SetActive(m_NameChangeGroup, true);
                NGUITools.SetActive(m_NameChangeOfflineError, false);
            }

            if (m_NameInput.value != m_DisplayName)
            {
                bool valid = ValidateName(m_NameInput.value, true);
                m_NameEditLabel.color = valid ? Color.cyan : Color.red;
            }
            else
            {
                m_NameEditLabel.color = Color.white;
            }
        }
        else if (m_NameChangeGroup.activeInHierarchy)
        {
            NGUITools.SetActive(m_NameChangeGroup, false);
            NGUITools.SetActive(m_NameChangeOfflineError, true);
        }
    }

    private void RefreshAvatar()
    {
        Texture2D avatar = GameData.GetInstance().GetPlayerData().GetAvatarImage(m_iAvatar);
        m_AvatarTexture.mainTexture = avatar;
    }

    /// <summary>
    /// A name fails if it has fewer than 4 characters; with bIgnoreProfanity only that length test
    /// applies. Length is measured before spaces are removed, so "a b c" passes at 5 characters
    /// although only 3 letters remain. Otherwise the lowercased, space-free text fails if it
    /// contains any blocklist entry.
    /// </summary>
    bool ValidateName(string strName, bool bIgnoreProfanity=false)
    {
        // minimum name length is 4
        if (strName.Length < 4)
        {
            return false;
        }

        if (bIgnoreProfanity)
        {
            return true;
        }

        string lower = strName.ToLower();

        // exclude spaces
        lower = lower.Replace(" ", string.Empty);

        // check against profanity filter
        for (int i = 0; i < s_aProfanities.Length; ++i)
        {
            if (lower.Contains(s_aProfanities[i]))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// The avatar fields must be set before Refresh, because RefreshAvatar reads m_iAvatar.
    /// </summary>
    public override void Enter()
    {
        m_iAvatarPrev = GameData.GetInstance().GetPlayerData().GetSelectedAvatar();
        m_iAvatar = m_iAvatarPrev;
        m_iNumAvatars = GameData.GetInstance().GetPlayerData().GetNumAvatars();

        Refresh();
    }

    /// <summary>
    /// Sends the label's text after OnNameChangePressed has run. After a valid entry this repeats
    /// the name just requested. After a rejected one, the label holds the back-end name that
    /// RefreshUserName restored.
    /// </summary>
    public void TextSubmitted()
    {
        Debug.Log("Text entry submitted");
        OnNameChangePressed();

        if (PTBackEnd.IsLoggedIn())
        {
            PTBackEnd.RequestChangeDisplayName(m_NameEditLabel.text);
        }
    }

    /// <summary>
    /// Does nothing when logged out. An empty input means the player takes the social network name.
    /// If that is null, the current display name is used instead.
    /// </summary>
    public void OnNameChangePressed()
    {
        if (PTBackEnd.IsLoggedIn())
        {
            m_NameEditLabel.text = m_NameInput.value;

            bool bUsingFacebookName = m_NameInput.value.Length == 0;
            // An empty input fails validation on length, so the separate flag is what lets it
            // through.
            if (ValidateName(m_NameInput.value) || bUsingFacebookName)
            {
                // only allow changing on successful validation
                if (bUsingFacebookName)
                {
                    // using facebook name
                    string sFBName = PTBackEnd.GetSocialNetworkName();
                    if (sFBName == null)
                    {
                        // no fb name, so just ignore
                        sFBName = PTBackEnd.GetUserDisplayName();
                    }
                    // Both label and input receive the chosen name, so the request below sends it.
                    m_NameEditLabel.text = m_NameInput.value = sFBName;
                }
                PTBackEnd.RequestChangeDisplayName(m_NameInput.value);
            }
            else
            {
                // The length-only check tells the two failure kinds apart. A name of 4 or more
                // characters that still failed must have hit the blocklist, so only that case
                // shows a dialog. Shorter names are reverted silently.
                if (!ValidateName(m_NameEditLabel.text, true))
                {
                    // don't complain if the name is too short
                }
                else
                {
                    // the name fails profanity checks
                    ShowInappropriateNameMessage();
                }

                // revert back to saved name
                m_DisplayName = string.Empty;
                // Reverts the input to the back-end name; the emptied cache makes RefreshUserName
                // copy that name back into the label.
                m_NameInput.value = PTBackEnd.GetUserDisplayName();
                RefreshUserName();
            }
        }
    }

    void ShowInappropriateNameMessage()
    {
        UIScreen_Dialog_MessageBox dialog = UIScreen_Dialog_MessageBox.GetInstance();
        // Shows an OK-only box with localised title and body text and the navigate sound.
        dialog.ShowMessageBox(Text.Get("STR_USERNAMEERROR"), Text.Get("STR_USERNAMEERROR_BODY"), EMessageBoxButtons.OkOnly, null, SoundManager.ESound.UI_Navigate);
    }

    /// <summary>
    /// Back buttons leave without saving the avatar; only OkButtonPressed stores it.
    /// </summary>
    public override void ButtonPressed(string strButton)
    {
        if (strButton == "Back" || strButton == "HWBack")
        {
            m_ScreenManager.Back();
        }
        else if (strButton == "GotoShop")
        {
            // The shop opens without a back-stack entry.
            m_ScreenManager.ActivateScreen("ShopSelect", EUIScreenActivate.DoNotAddToBackStack);
        }
        else if (strButton == "EnergyRefill")
        {
            Energy.DisplayRefillScreen();
        }
    }

    public void OkButtonPressed()
    {
        // Writes and saves only when the pick differs from the value captured in Enter; it returns
        // to the previous screen either way.
        if (m_iAvatarPrev != m_iAvatar)
        {
            GameData.GetInstance().GetPlayerData().SetSelectedAvatar(m_iAvatar);
            GameData.GetInstance().GetPlayerData().Save();
        }
        m_ScreenManager.Back();
    }

    public void Button_NextAvatar()
    {
        // Wraps forward: with 3 avatars, index 2 goes to 0.
        m_iAvatar++;
        if (m_iAvatar >= m_iNumAvatars)
        {
            m_iAvatar = 0;
        }
        RefreshAvatar();
    }

    public void Button_PrevAvatar()
    {
        // Wraps backward: with 3 avatars, index 0 goes to 2.
        m_iAvatar--;
        if (m_iAvatar < 0)
        {
            m_iAvatar = m_iNumAvatars - 1;
        }
        RefreshAvatar();
    }
}
