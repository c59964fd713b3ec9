/*
 * Keeps one entry per pet name, pairing a pet prefab from Resources/Prefabs/Pets with a model
 * prefab from Resources/Prefabs/PetModels; Start fills these entries. Spawning creates at most one
 * live instance per name and later reuses it by toggling it active. Every lookup returns null or
 * false for an unknown name, and that includes any call made before Start has run.
 */
using System.Collections.Generic;
using UnityEngine;

public class KPetManager : MonoBehaviour {
	public static KPetManager Instance;

	private class PetParams {
		public KPet petObj;
		public KPet petPrefab;
		public KPetModel petModel;

		/// <summary>
		/// The first call instantiates the prefab at the scene root and later calls reactivate that
		/// same object. Returns null when the entry has only a model.
		/// </summary>
		public KPet SpawnPet() {
			if(petObj) {
				petObj.gameObject.SetActive(true);
			} else if(petPrefab) {
				petObj = Instantiate(petPrefab) as KPet;
			}

			return petObj;
		}

		public bool DespawnPet() {
			if(petObj) {
				petObj.gameObject.SetActive(false);
				return true;
			}

			return false;
		}
	}

	private Dictionary<string, PetParams> _petParamsDictionary = new Dictionary<string, PetParams>();

	//public
	public GameObject GetPetModel(string petName) {
		PetParams p;

		if(_petParamsDictionary.TryGetValue(petName, out p)) {
			return p.petModel.gameObject;
		}

		return null;
	}

	public KPet GetPetPrefab(string petName) {
		PetParams p;

		if(_petParamsDictionary.TryGetValue(petName, out p)) {
			return p.petPrefab;
		}

		return null;
	}

	public KPet SpawnPet(string petName) {
		PetParams p;

		if(_petParamsDictionary.TryGetValue(petName, out p)) {
			return p.SpawnPet();
		}

		return null;
	}

	public bool DespawnPet(string petName) {
		PetParams p;

		if(_petParamsDictionary.TryGetValue(petName, out p)) {
			return p.DespawnPet();
		}

		return false;
	}

	//private
	private void LoadAll() {
		LoadAtPath("Prefabs/Pets");
		LoadModels("Prefabs/PetModels");
	}

	private void LoadAtPath(string path) {
		KPet[] Pets = Resources.LoadAll<KPet>(path);

		foreach(var pet in Pets) {
			PetParams param;

			// A later prefab with the same petName replaces the earlier one in the shared entry.
			if(_petParamsDictionary.TryGetValue(pet.petName.ToString(), out param)) {
				param.petPrefab = pet;
			} else {
				param = new PetParams();
				param.petPrefab = pet;
				_petParamsDictionary.Add(pet.petName.ToString(), param);
			}

		}
	}

	private void LoadModels(string path) {
		KPetModel[] petModels = Resources.LoadAll<KPetModel>(path);

		foreach(var petModel in petModels) {
			PetParams param;

			if(_petParamsDictionary.TryGetValue(petModel.petName, out param)) {
				param.petModel = petModel;
			} else {
				param = new PetParams();
				param.petModel = petModel;
				_petParamsDictionary.Add(petModel.petName.ToString(), param);
			}
		}
	}

	void Awake() {
		Instance = this;
	}

	void Start() {
		LoadAll();
	}
}
