/*
 * Builds the arena as a grid of cube clones grouped under row objects, and cycles the ground
 * colour and skybox on each game start. GenerateArena first deletes every child after the first
 * two. It then turns the templates on so the clones are active, places numberOfRows rows
 * numebrOfColumns cubes wide, and turns the templates off again. vec_endPosition records the last
 * row's position, which Arena reads.
 */
using System.Collections.Generic;
using UnityEngine;

public class ArenaGenerator : MonoBehaviour {
	[Header("Gerenation")]
	[SerializeField] private GameObject go_cubePrefab;
	[SerializeField] private GameObject go_rowPrefab;
	[SerializeField] public Vector3 vec_endPosition;
	[SerializeField] private int planeSizeX = 1;
	[SerializeField] public int planeSizeZ = 1;
	[SerializeField] private int numberOfRows = 10;
	[SerializeField] private int numebrOfColumns = 10;
	[Header("Ground")]
	[SerializeField] private Material mat_ground;
	[SerializeField] private Color[] col_grounds;
	[Header("Skybox")]
	[SerializeField] private Material[] mat_skyboxes;
	[HideInInspector] public bool isReadyToMove;
	private int nextIndex;

	void Start() {
		UIManager.GameStart += OnGameStart;
		UIManager.GameStartOverReward += OnGameStart;
	}

	/// <summary>
	/// Uses one index for both arrays, so mat_skyboxes needs at least as many entries as
	/// col_grounds.
	/// </summary>
	void OnGameStart() {
		// mat_ground is a shared material, so this recolours every object that uses it. OnDestroy
		// puts colour 0 back.
		mat_ground.color = col_grounds[nextIndex];
		RenderSettings.skybox = mat_skyboxes[nextIndex];
		nextIndex++;
		if(nextIndex == col_grounds.Length) {
			nextIndex = 0;
		}
	}

	void OnDestroy() {
		// Restores the first colour so the shared material does not keep the last game's colour.
		mat_ground.color = col_grounds[0];
		UIManager.GameStart -= OnGameStart;
		UIManager.GameStartOverReward -= OnGameStart;
	}

	public void GenerateArena() {
		DeleteCurrentRows();
		go_cubePrefab.SetActive(true);
		go_rowPrefab.SetActive(true);
		Vector3 startingPosition = go_cubePrefab.transform.position;
		// Example: 10 rows one unit deep put the last row 9 units past the start.
		vec_endPosition = startingPosition + new Vector3(0, 0, (numberOfRows-1)*planeSizeZ);

		for(int i = 0; i < numberOfRows; i++) { // Generating rows
			Vector3 pos = startingPosition + new Vector3(0, 0, i*planeSizeZ);
			GameObject go_row = Instantiate(go_rowPrefab, pos, Quaternion.identity, transform);
			go_row.name = "Row (" + i + ")";
			for(int j = 0; j < numebrOfColumns; j++) { // Generating columns
				pos = startingPosition + new Vector3(j*planeSizeX, 0, i*planeSizeZ);
				GameObject go_cube = Instantiate(go_cubePrefab, pos, go_cubePrefab.transform.rotation, go_row.transform);
				go_cube.name = "Cube (" + i + "," + j + ")";
			}
		}

		go_cubePrefab.SetActive(false);
		go_rowPrefab.SetActive(false);
	}

	void DeleteCurrentRows() {
		List<GameObject> listOfRows = new List<GameObject>();

		// Starts at child 2, which leaves the first two children in place.
		for(int i = transform.childCount, j = 2; j < i; j++) {
			listOfRows.Add(transform.GetChild(j).gameObject);
		}

		// Destroys from a separate list because destroying while walking the children would shift
		// their indices.
		for(int i = listOfRows.Count, j = 0; j < i; j++) {
			DestroyImmediate(listOfRows[j]);
		}
	}
}
