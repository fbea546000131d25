/*
 * Pools and moves the drops launched from bubbles across the level grid. Init must run first: it
 * loads the Game/Drop prefab and pre-creates 250 inactive drops parented to the sbLevel singleton.
 * SetDrop takes a drop from the pool, or creates one when the pool is empty, and aims it from a
 * bubble. Each drop's FixedUpdate waits out its delay, moves in a straight line, and calls the
 * target cell's OnDropEnter once it overlaps that cell's collider; the cell then redirects the
 * drop or splashes it. After the splash animation, the drop returns itself to the pool and reports
 * to the level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class sbDrop : MonoBehaviour
{
	/// <summary>
	/// Speed in local units per second along the drop's heading.
	/// </summary>
	private const float _dropSpeed = 600;
	private const int _startingDrops = 250;
	private static readonly Vector3 _dropScale = new Vector3(100, 100, 1);
	private static GameObject dropPrefab;
	private static Queue<GameObject> dropsPool;
	public static List<GameObject> activeDrops;

	private SpriteRenderer _sprite;
	private SpriteAnimation _animation;
	private float _delay;
	private Vector3 _speed;
	private int _nextCellId;
	private Collider2D _targetCollider;
	
	public bool isMoving { get; private set; }

	public static void Init()
	{
		dropPrefab = Resources.Load<GameObject>("Game/Drop");
		dropsPool = new Queue<GameObject>(_startingDrops);
		for (int i = 0; i < _startingDrops; i++) dropsPool.Enqueue(CreateDrop());
		activeDrops = new List<GameObject>(_startingDrops);
	}
	
	/// <summary>
	/// Unlike the per-drop return in FixedUpdate, Reset does not call DecreaseDropCount.
	/// </summary>
	public static void Reset()
	{
		for (int i = 0; i < activeDrops.Count; i++)
		{
			activeDrops[i].SetActive(false);
			dropsPool.Enqueue(activeDrops[i]);
		}
		activeDrops.Clear();
	}

	public static void CleanUp()
	{
		if (dropsPool != null)
		{
			dropsPool.Clear();
			dropsPool = null;
		}

		if (activeDrops != null) activeDrops.Clear();

		dropPrefab = null;
	}

	private static GameObject CreateDrop()
	{
		GameObject g = Instantiate(dropPrefab) as GameObject;
		g.layer = SingletonMonoBehaviour<sbLevel>.Instance.gameObject.layer;
		Transform t = g.transform;
		t.parent = SingletonMonoBehaviour<sbLevel>.Instance.transform;
		t.localScale = _dropScale;
		g.SetActive(false);
		return g;
	}

	public static void SetDrop(sbBubble bubble, float rotation, float delay)
	{
		SingletonMonoBehaviour<sbLevel>.Instance.killSwitchTimer = 0;
		
		GameObject g = dropsPool.Count > 0 ? dropsPool.Dequeue() : CreateDrop();
		activeDrops.Add(g);
		g.SetActive(true);
		sbDrop drop = g.GetComponent<sbDrop>();
		drop.isMoving = true;
		drop._delay = delay;
		drop.SetAngle(rotation);
		drop.SetPosition(bubble.id, bubble.transform.localPosition);
		if (drop._animation == null) drop._animation = g.GetComponent<SpriteAnimation>();
		drop._animation.SetFrame(0);
		g.GetComponent<SpriteRenderer>().color = bubble.bubbleColor;
	}

	void FixedUpdate()
	{
		if (_delay > 0) // waiting for next drop
		{
			// Inside FixedUpdate, Unity's Time.deltaTime returns the fixed timestep.
			_delay -= Time.deltaTime;
		}
		else if (isMoving) // moving drop
		{
			transform.localPosition += _speed * Time.deltaTime;
			if (_targetCollider != null && _targetCollider.OverlapPoint(transform.position)) 
			{
				// SetPosition chose _nextCellId, and the cell may call SetAngle, SetPosition or
				// Splash to change the drop's course.
				SingletonMonoBehaviour<sbLevel>.Instance.cells[_nextCellId].OnDropEnter(this);
			}
		}
		else if (!_animation.isPlaying) // returning to pool
		{
			gameObject.SetActive(false);
			dropsPool.Enqueue(gameObject);
			activeDrops.Remove(gameObject);
			
			SingletonMonoBehaviour<sbLevel>.Instance.DecreaseDropCount();
		}
	}

	public void RotateAngle(float rotation)
	{
		SetAngle(transform.localEulerAngles.z + rotation);
	}
	
	public void SetAngle(float angle)
	{
		transform.localRotation = Quaternion.AngleAxis(angle, Vector3.forward);
		// Reading the angle back from localEulerAngles normalises it to 0–360, so -90 becomes 270.
		// At 0° the speed is (0,-600), moving down; at 90° it is (600,0), moving right; at 180° it
		// is (0,600), moving up.
		float rotation = transform.localEulerAngles.z * Mathf.Deg2Rad;
		_speed = new Vector3(_dropSpeed * Mathf.Sin(rotation), -_dropSpeed * Mathf.Cos(rotation));
	}

	public void SetPosition(int cellId, Vector3 position)
	{
		// Cells per row, including a one-cell border on each side; for example, a grid width of 5
		// gives 7, so stepping the id by rowCount moves one row.
		int rowCount = (int)SingletonMonoBehaviour<sbLevel>.Instance.gridSize.x + 2;
		
		transform.localPosition = position;
		int d;
		// Maps the heading, in 45° sectors with 1° of slack below each boundary, to a cell-id
		// step: 0° (down) gives rowCount, 45° gives rowCount+1, 90° gives +1, 180° gives -rowCount
		// and 270° gives -1.
		if (transform.localEulerAngles.z >= 314.0f) d = rowCount - 1; 
		else if (transform.localEulerAngles.z >= 269.0f) d = -1;
		else if (transform.localEulerAngles.z >= 224.0f) d = -rowCount - 1;
		else if (transform.localEulerAngles.z >= 179.0f) d = -rowCount;
		else if (transform.localEulerAngles.z >= 134.0f) d = -rowCount + 1;
		else if (transform.localEulerAngles.z >= 89.0f) d = 1;
		else if (transform.localEulerAngles.z >= 44.0f) d = rowCount + 1;
		else d = rowCount;
		
		_targetCollider = null;
		// Walks cells along the step and skips any cell without a hitCollider; for example, from
		// cell 10 with d=1 it checks 11, then 12, and so on.
		int n = 1;
		while (_targetCollider == null)
		{
			_nextCellId = cellId + (d * n);
			_targetCollider = SingletonMonoBehaviour<sbLevel>.Instance.cells[_nextCellId].hitCollider;
			n++;
		}
	}
	
	public void Splash()
	{
		SingletonMonoBehaviour<sbLevel>.Instance.killSwitchTimer = 0;
		// Stops movement; FixedUpdate returns the drop to the pool once this animation stops
		// playing.
		_animation.Play();
		isMoving = false;
	}
}
