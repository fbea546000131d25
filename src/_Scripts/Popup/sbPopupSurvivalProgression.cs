/*
 * Draws stage progress for a survival or boss level. Setup lays out one node per stage along a
 * 400-unit path, marks earlier stages done and plays an appear animation on the current one.
 * IncreaseLevel then makes the next node glow. OnClose does nothing, so the popup is dismissed
 * only through Remove.
 */
using UnityEngine;

public class sbPopupSurvivalProgression : sbPopup
{
	private const float startPosX = -200f;
	private const float startPosY = -60f;
	
	private const float standardNodeAmount = 6f;
	
	public UILabel levelName;
	public UIAtlas atlas;
	
	private int _currentLevelId;
	private GameObject[] _nodes;
	
	public Color glowColor = new Color(0.63f, 0.87f, 0.243f);
	public Color bossGlowColor = new Color(0.868f, 0.13725f, 0.0706f);
	
	public void Setup(int currentStageId, int levelAmount, sbLevel level)
	{
		_currentLevelId = currentStageId;
		
		levelName.text = string.Format(Localization.instance.Get("adventure_level"), sbGameData.Instance.currentWorldId + 1, sbGameData.Instance.currentLevelName);
		
		_nodes = new GameObject[levelAmount];
		
		Vector3 pos = new Vector3(startPosX, startPosY);
		// Nodes span 400 units from startPosX, so 5 stages give a step of 100 and x runs -200,
		// -100, 0, 100, 200. With one stage the float division gives infinity, but the step is
		// added only after the single node is placed.
		float distFactor = 400f / (levelAmount - 1);
		// Up to six nodes keep full scale and more nodes shrink; 8 stages give 6/8 = 0.75.
		float scaleFactor = standardNodeAmount / Mathf.Max(levelAmount, standardNodeAmount);
		
		for(int i = 0; i < levelAmount; i++)
		{
			_nodes[i] = NGUITools.AddChild(_content, Resources.Load<GameObject>("Popups/PopupSurvivalIcon"));
			
			_nodes[i].transform.localScale = new Vector3(scaleFactor, scaleFactor);
			_nodes[i].transform.localPosition = pos;

			if(level.levelType == sbLevel.LevelType.survival) {
				_nodes[i].transform.Find("Glow").gameObject.GetComponent<UISprite>().color = glowColor;
			}else if(level.levelType == sbLevel.LevelType.boss) {
				_nodes[i].transform.Find("Glow").gameObject.GetComponent<UISprite>().color = bossGlowColor;
			}
			
			pos.x += distFactor;
			
			// Earlier stages show their done mark with the animator off, so they stay still. The
			// current stage shows the mark and plays the appear trigger, and later stages are left
			// as loaded.
			if(i < _currentLevelId) {
				if(level.levelType == sbLevel.LevelType.survival) {
					_nodes[i].transform.FindChild("Done").gameObject.SetActive(true);
				}else if(level.levelType == sbLevel.LevelType.boss) {
					_nodes[i].transform.FindChild("Done_Boss").gameObject.SetActive(true);
				}
				
				_nodes[i].GetComponent<Animator>().enabled = false;
			}else if(i == _currentLevelId) {
				if(level.levelType == sbLevel.LevelType.survival) {
					_nodes[i].transform.FindChild("Done").gameObject.SetActive(true);
					_nodes[i].GetComponent<Animator>().SetTrigger("Appear");
				}else if(level.levelType == sbLevel.LevelType.boss) {
					_nodes[i].transform.FindChild("Done_Boss").gameObject.SetActive(true);
					_nodes[i].GetComponent<Animator>().SetTrigger("Appear_Boss");
				}
			}
		}
		
		UISprite levelPath = NGUITools.AddSprite(_content, atlas, "levelPath");
		levelPath.pivot = UIWidget.Pivot.Left;
		levelPath.MakePixelPerfect();
		levelPath.transform.localPosition = new Vector3(startPosX, startPosY);
		// The path is pivoted on its left edge at the first node, and only its height follows the
		// node scale.
		levelPath.transform.localScale = new Vector3(1f, scaleFactor);
		levelPath.width = 400;
		levelPath.depth = 4;
		
		NGUITools.PlaySound(sbSoundManager.Instance.GetAudioClip("Level_Number"));
	}
	
	public void IncreaseLevel()
	{
		// Requires _currentLevelId + 1 to be below the stage count passed to Setup.
		_nodes[_currentLevelId + 1].GetComponent<Animator>().SetTrigger("Glow");
	}
	
	public void Remove()
	{
		// Focus returns to the previous receiver before the popup is deactivated and destroyed.
		sbMainController.Instance.selectedObject = _prevReceiver;
		gameObject.SetActive(false);
		Destroy(this.gameObject);
	}
	
	protected override void Start()
	{
		base.Start();
		
		Animator anim = GetComponent<Animator>();
		if(anim) {
			anim.SetBool("IsProgressionPopup", true);
		}
	}
	
	public override void OnClose ()
	{
	}
}
