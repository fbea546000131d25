/*
 * Shows a logo screen for 1.5 s, then builds and scrolls the credits. LoadCreditsFile parses the
 * credits XML resource into studio names and titles. AddCreditText lays out logos and labels down
 * the m_names container. ScrollCredits then runs every 0.025 s to move the container up.
 * _creditOffsetY is the layout cursor: it starts at DEFAULT_OFFSET, drops with each row, and its
 * final value marks the end of the scroll. LoadCreditsFile must run before AddCreditText, because
 * the layout reads studioList and creditTitles.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class sbCreditsMenu : MonoBehaviour {

	public UILabel version;

	private List<string> studioList = new List<string>();

	private float _creditOffsetX = -300f;
	private static float DEFAULT_OFFSET = -612f;
	private float _creditOffsetY = DEFAULT_OFFSET;
	private List<CreditTitle> creditTitles;

	private float _movementSpeed = 200;

	public GameObject m_logos;
	public GameObject m_names;

	// Use this for initialization
	void Start () 
	{
		m_logos.SetActive(true);
		m_names.SetActive(false);
		_creditOffsetY = DEFAULT_OFFSET;
		// Appends the user's group to whatever version text the label already holds.
		version.text = version.text + "-" + sbGameData.Instance.userGroup;
		LoadCreditsFile();
		AddCreditText();

		//Show the CN logo animation,Then the credits
		Invoke("ShowCredits", 1.5f);

		SingletonMonoBehaviour<sbMainController>.Instance.selectedObject = gameObject;

	}

	public void ShowCredits()
	{
		m_logos.SetActive(false);
		m_names.SetActive(true);
		InvokeRepeating("ScrollCredits", 0.025f, 0.025f);
	}
	
	void OnClose()
	{
		NGUITools.PlaySound(SingletonMonoBehaviour<sbSoundManager>.Instance.GetAudioClip("Select_Negative_voice"));
		SingletonMonoBehaviour<sbMainController>.Instance.LoadMenu("MenuCN");
	}
	
	void OnBackPressed()
	{
		OnClose();
	}
	
	private void AddCreditText()
	{
		foreach(string studioName in studioList)
		{
			//Show the title logo
			if(studioName == "TallaVex")
			{
				// Two particular studio names get a logo prefab and 150 extra units before their
				// titles; other studios start directly with titles.
				GameObject cnLogo = NGUITools.AddChild(m_names, Resources.Load("Prefabs/CreditCNLogo") as GameObject);
				cnLogo.transform.localPosition = new Vector3(-100, _creditOffsetY, 0f);
				cnLogo.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
				_creditOffsetY -= 150f;
			}
			else if(studioName == "Lorrorio Creations")
			{
				GameObject hLogo = NGUITools.AddChild(m_names, Resources.Load("Prefabs/CreditHLogo") as GameObject);
				hLogo.transform.localPosition = new Vector3( 0, _creditOffsetY, 0f);
				hLogo.transform.localScale = new Vector3(0.75f, 0.75f, 1f);
				_creditOffsetY -= 150f;
			}

			//Loop through each title of that studio
			foreach(CreditTitle creditTitle in creditTitles)
			{
				// All titles are scanned for each studio, so titles keep file order within a
				// studio.
				if(creditTitle.studio == studioName)
				{
					//Show the title
					GameObject title = NGUITools.AddChild(m_names, Resources.Load("Prefabs/CreditTitle") as GameObject);
					title.GetComponent<UILabel>().text = creditTitle.titleName;
					title.transform.localPosition = new Vector3( _creditOffsetX, _creditOffsetY, 0f);
					// Spacing is 80 after a title, 50 per name, 50 after a title's names and 300
					// between studios. A studio with one title of two names uses 80 + 100 + 50 +
					// 300 = 530 units.
					_creditOffsetY -= 80f;

					foreach(string personName in creditTitle.personList)
					{
						GameObject name = NGUITools.AddChild(m_names, Resources.Load("Prefabs/CreditName") as GameObject);
						name.GetComponent<UILabel>().text = personName;
						name.transform.localPosition = new Vector3( _creditOffsetX, _creditOffsetY, 0f);
						_creditOffsetY -= 50f;


						
					}

					_creditOffsetY -= 50f;
				}
			}

			//Add some space to the space between studio gruops 
			
			_creditOffsetY -= 300f;
		}
	}

	private void ScrollCredits()
	{
		// Each tick lerps toward a point 2 units above the current position.
		m_names.transform.localPosition = Vector3.Lerp(m_names.transform.localPosition, 
		                                               new Vector3(m_names.transform.localPosition.x, m_names.transform.localPosition.y + 2, m_names.transform.localPosition.z), 
		                                               Time.deltaTime * _movementSpeed);     
		// The end is the total laid-out height. With DEFAULT_OFFSET -612 and a final cursor of
		// -2000, reaching y ≥ 2000 + 612 = 2612 pulls the list back toward y 0.
		if(m_names.transform.localPosition.y >=  Mathf.Abs(_creditOffsetY) + Mathf.Abs(DEFAULT_OFFSET))
		{
			m_names.transform.localPosition = Vector3.Lerp(m_names.transform.localPosition, new Vector3(m_names.transform.localPosition.x, 0, m_names.transform.localPosition.z), Time.deltaTime * _movementSpeed);  
		}
	}

	private void LoadCreditsFile()
	{
		//Open the credits file
		TextAsset creditsXml = Resources.Load("Xml/credits") as TextAsset;
		XmlDocument creditsFile = new XmlDocument();
		// Without a resolver, external references in the document are not fetched.
		creditsFile.XmlResolver = null;
		creditsFile.LoadXml(creditsXml.text);

		XmlNode main_node = creditsFile.SelectSingleNode( "/credits" );
		
		creditTitles = new List<CreditTitle>();
		
		//Loop through all the studios in the file
		foreach(XmlNode studio in main_node)
		{
			// Every child of /credits needs a name attribute; if it is missing, GetNamedItem
			// returns null and reading Value throws. A studio repeated in the file is listed only
			// once, but all of its titles are kept.
			string scStudio = studio.Attributes.GetNamedItem ("name").Value;
			if(!studioList.Contains(scStudio))
			{
				studioList.Add(scStudio);
			}
			
			//Loop through all the titles in each studio
			foreach(XmlNode scCredit in studio)
			{
				CreditTitle credit = new CreditTitle();
				credit.studio = scStudio;
				credit.titleName = scCredit.Attributes.GetNamedItem("name").Value;
				credit.personList = new List<string>();
				
				//Loop through all the name of each title 
				foreach(XmlNode name in scCredit)
				{
					// Each child node of a title adds its inner text as one person name.
					credit.personList.Add(name.InnerText);
				}
				
				creditTitles.Add(credit);
			}
		}
	}

	/// <summary>
	/// Holds one credited role: its studio, its title text and the names listed under it.
	/// </summary>
	public class CreditTitle
	{
		//Studio name
		public string studio;
		//Title name
		public string titleName;
		//all the names in that title
		public List<string> personList;

	}
}
