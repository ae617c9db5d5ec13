using System.Collections;
using UnityEngine;

/// <summary>
/// Moves a battle character over the map and plays its sprite animation. Positions are in map
/// space (BattleManager.GetInverseTransformPointMap): a character parented to the map moves
/// itself, while the main character stays in the middle of the screen and the map moves under it.
/// </summary>
public class BattleCharacterAnimation : MonoBehaviour
{
	/// <summary>
	/// Facing, as the angle id of VLCharacterController.Redirect: 1 to 3 are the top, side and
	/// bottom sprite sets facing right, negative the same facing left. Top (0) and Bottom (4) keep
	/// the side the character faced before.
	/// </summary>
	public enum CharDirection
	{
		Top = 0,
		TopRight = 1,
		TopLeft = -1,
		Right = 2,
		Left = -2,
		BotRight = 3,
		BotLeft = -3,
		Bottom = 4
	}

	/// <summary>
	/// Map units a second when the character data gives no movement speed.
	/// </summary>
	const float DefaultSpeed = 200f;

	/// <summary>
	/// Seconds a one-shot animation lasts when no sprite sheet tells its length.
	/// </summary>
	const float DefaultActionLength = 0.5f;

	public VLCharacterController charController;

	private AnimationCharacter animationPlaying = AnimationCharacter.Idle;
	private CharDirection direction = CharDirection.BotRight;
	private bool running;
	private Vector3 runTarget;
	private float runSpeed = DefaultSpeed;
	private string sheetLoaded = string.Empty;

	public AnimationCharacter AnimationPlaying
	{
		get { return animationPlaying; }
	}

	public CharDirection Direction
	{
		get { return direction; }
	}

	public bool IsRunning
	{
		get { return running; }
	}

	void Awake()
	{
		if (charController == null)
		{
			charController = GetComponentInChildren<VLCharacterController>();
		}
	}

	/// <summary>
	/// Loads the sprite sheet (a character bundle name); the same sheet is not loaded twice.
	/// </summary>
	public bool LoadCharacter(string sheetName)
	{
		if (charController == null || string.IsNullOrEmpty(sheetName))
		{
			return false;
		}
		if (sheetName.Equals(sheetLoaded))
		{
			return true;
		}
		sheetLoaded = sheetName;
		bool loaded = charController.LoadCharacterSection(sheetName);
		SetDirection(direction);
		charController.Play(animationPlaying);
		return loaded;
	}

	public void SetAnimation(AnimationCharacter animation, bool normal)
	{
		StopCoroutine("BackToIdle");
		animationPlaying = animation;
		if (charController != null && charController.gameObject.activeInHierarchy)
		{
			charController.Play(animation, normal);
		}
		if (animation == AnimationCharacter.Attack || animation == AnimationCharacter.Skill || animation == AnimationCharacter.Hurt)
		{
			float length = (charController != null) ? charController.CurrentLength : -1f;
			if (gameObject.activeInHierarchy)
			{
				StartCoroutine("BackToIdle", (length > 0f) ? length : DefaultActionLength);
			}
		}
	}

	IEnumerator BackToIdle(float time)
	{
		yield return new WaitForSeconds(time);
		if (animationPlaying != AnimationCharacter.Dying)
		{
			animationPlaying = running ? AnimationCharacter.Running : AnimationCharacter.Idle;
			if (charController != null)
			{
				charController.Play(animationPlaying);
			}
		}
	}

	public void SetDirection(CharDirection dir)
	{
		direction = dir;
		if (charController != null && charController.gameObject.activeInHierarchy)
		{
			charController.Redirect((int)dir);
		}
	}

	/// <summary>
	/// Faces along a direction, e.g. (2, -2) faces bottom right.
	/// </summary>
	public void ViewTo(Vector3 dir)
	{
		if (dir.x == 0f && dir.y == 0f)
		{
			return;
		}
		SetDirection(BattleManager.GetMove(dir));
	}

	/// <summary>
	/// Faces a point of the map.
	/// </summary>
	public void LocalViewTo(Vector3 mapPosition)
	{
		ViewTo(mapPosition - MapPosition);
	}

	/// <summary>
	/// Runs to a transform: to a character, it stops within attack range; to a map point, it goes
	/// all the way. Returns the seconds the run takes.
	/// </summary>
	public float RunTo(Transform target)
	{
		if (target == null)
		{
			return 0f;
		}
		return RunTo(BattleManager.StaticScript.GetInverseTransformPointMap(target), target.GetComponent<BattleCharacterManager>() != null);
	}

	/// <summary>
	/// Runs to a point of the map, stopping within attack range of it when stopInRange is set.
	/// Returns the seconds the run takes (0 when already there).
	/// </summary>
	public float RunTo(Vector3 mapPosition, bool stopInRange)
	{
		Vector3 from = MapPosition;
		mapPosition.z = from.z;
		Vector3 way = mapPosition - from;
		float distance = way.magnitude;
		if (stopInRange)
		{
			float range = AttackRange;
			if (distance <= range)
			{
				LocalViewTo(mapPosition);
				return 0f;
			}
			mapPosition = from + way * ((distance - range) / distance);
			distance -= range;
		}
		if (distance <= 0.01f)
		{
			return 0f;
		}
		runSpeed = MoveSpeed;
		runTarget = mapPosition;
		running = true;
		ViewTo(way);
		if (animationPlaying != AnimationCharacter.Running)
		{
			SetAnimation(AnimationCharacter.Running, true);
		}
		return distance / runSpeed;
	}

	/// <summary>
	/// Stops where the character is and idles.
	/// </summary>
	public void StopRun()
	{
		if (!running)
		{
			return;
		}
		running = false;
		if (animationPlaying == AnimationCharacter.Running)
		{
			SetAnimation(AnimationCharacter.Idle, true);
		}
	}

	void Update()
	{
		if (!running)
		{
			return;
		}
		Vector3 from = MapPosition;
		Vector3 way = runTarget - from;
		way.z = 0f;
		float step = runSpeed * Time.deltaTime;
		if (way.magnitude <= step)
		{
			Move(way);
			running = false;
			if (animationPlaying == AnimationCharacter.Running)
			{
				SetAnimation(AnimationCharacter.Idle, true);
			}
			return;
		}
		Move(way.normalized * step);
	}

	/// <summary>
	/// Moves by a map-space offset: the map moves the other way for a character that is not on
	/// the map.
	/// </summary>
	void Move(Vector3 offset)
	{
		Transform map = BattleMapManager.staticScript != null ? BattleMapManager.staticScript.transform : null;
		if (map != null && transform.parent != map && BattleManager.StaticScript != null && BattleManager.StaticScript.CharacterMain == gameObject)
		{
			map.localPosition -= offset;
		}
		else
		{
			transform.localPosition += offset;
		}
	}

	/// <summary>
	/// Where the character stands on the map.
	/// </summary>
	public Vector3 MapPosition
	{
		get
		{
			if (BattleManager.StaticScript == null)
			{
				return transform.localPosition;
			}
			return BattleManager.StaticScript.GetInverseTransformPointMap(transform);
		}
	}

	/// <summary>
	/// Map units a second: the character's movement speed.
	/// </summary>
	public float MoveSpeed
	{
		get
		{
			BattleCharacterManager manager = GetComponent<BattleCharacterManager>();
			if (manager != null && manager.cardScript != null && manager.cardScript.characterData != null)
			{
				float speed = (float)manager.cardScript.TotalMovementSpeed * GameSetting.time1s;
				if (speed > 0f)
				{
					return speed;
				}
			}
			return DefaultSpeed * GameSetting.time1s;
		}
	}

	/// <summary>
	/// Distance at which the character stops to hit.
	/// </summary>
	public float AttackRange
	{
		get
		{
			BattleCharacterManager manager = GetComponent<BattleCharacterManager>();
			return manager != null ? manager.AttackRange : BattleCharacterManager.MinAttackRange;
		}
	}
}
