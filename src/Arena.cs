/*
 * Moves one arena row toward negative z while the game plays and loops it behind the row ahead of
 * it, which gives an endless floor. Start finds the player, the UI manager and the row this one
 * follows, then randomises the cube heights and subscribes to the start events. Each start event
 * sets the speed from the player's current spaceship.
 */
using System.Collections.Generic;
using UnityEngine;

public class Arena : MonoBehaviour {
	[Header("Movement")]
	[SerializeField] private int minScale;
	[SerializeField] private int maxScale;
	[SerializeField] private float[] movementSpeeds;
	[SerializeField] private ArenaGenerator scr_arenaGenerator;
	private PlayerController scr_playerController;
	private Transform tr_frontRow;
	private UIManager scr_uiManager;
	private Vector3 vec_startPosition, vec_endPosition;
	private float currentMovementSpeed;

	void Start() {
		GetReferences();
		SetInitialParameters();
		SubscribeEvents();
	}

	void GetReferences() {
		scr_playerController = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>();
		scr_uiManager = GameObject.FindGameObjectWithTag("GameController").GetComponent<UIManager>();
		int siblindIndex = transform.GetSiblingIndex();
		// Rows begin at sibling index 2, so the first row follows the last child, and every other
		// row follows its previous sibling.
		int frontRowIndex = siblindIndex == 2 ? transform.parent.childCount - 1 : siblindIndex - 1;
		tr_frontRow = transform.parent.GetChild(frontRowIndex);
	}

	void SetInitialParameters() {
		vec_startPosition = vec_endPosition = scr_arenaGenerator.vec_endPosition;
		vec_endPosition.z = -1;
		SetChildrenScale();
	}
	void SetChildrenScale() {
		// Only the first two entries can be picked, and each picked value moves to the end.
		// Example: from [1,2,3,4], index 1 gives height 2 and the list becomes [1,3,4,2], so the
		// same height never appears on two neighbouring cubes.
		List<int> scaleValues = new List<int> { 1, 2, 3, 4 };
		for(int i = transform.childCount, j = 0; j < i; j++) {
			Transform tr_child = transform.GetChild(j);
			Vector3 tempVector = tr_child.localScale;
			// The integer overload excludes its maximum, so this is 0 or 1.
			int randomIndex = Random.Range(0, 2);
			tempVector.y = scaleValues[randomIndex];
			// Index 4 is the end of the four-entry list, so this appends a copy before the
			// original is removed.
			scaleValues.Insert(4, scaleValues[randomIndex]);
			scaleValues.RemoveAt(randomIndex);
			tr_child.localScale = tempVector;
		}
	}

	void SubscribeEvents() {
		UIManager.GameStart += OnGameStart;
		UIManager.GameStartOverReward += OnGameStart;
	}

	void OnGameStart() {
		currentMovementSpeed = movementSpeeds[scr_playerController.currentSpaceship];
	}

	void OnDestroy() {
		UIManager.GameStart -= OnGameStart;
		UIManager.GameStartOverReward -= OnGameStart;
	}

	void Update() {
		if(!scr_uiManager.isPlaying) { return; }
		float zMovement = Time.deltaTime * currentMovementSpeed;
		transform.position -= new Vector3(0, 0, zMovement);
		if(transform.position.z < -1) {
			ResetPosition();
		}
	}

	void ResetPosition() {
		// Places the row one plane length past its front row, minus one frame of travel, so the
		// gap stays planeSizeZ if the front row moves later in this frame.
		transform.position = tr_frontRow.position + new Vector3(0, 0, scr_arenaGenerator.planeSizeZ - Time.deltaTime * currentMovementSpeed);
	}
}
