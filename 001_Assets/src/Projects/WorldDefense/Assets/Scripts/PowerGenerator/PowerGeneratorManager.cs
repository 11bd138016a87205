/*
 * Keeps the registry of power generators and the list of power lines, each linking a generator to
 * a turret it powers. Lines are instantiated from the generator's prefab under this manager. Their
 * length is animated: the fade methods queue a target visible length, and Update moves each queued
 * line toward it at its FadingSpeed. When a line reaches a target of zero it is destroyed. Add,
 * Update and Remove methods exist for both the generator side and the turret side, and removal
 * only fades, so a line stays in AllPowerLines until its fade completes. Connection queries count
 * only lines whose source is alive.
 */
using UnityEngine;
using System.Collections.Generic;

using GameObjectManager = Quanolix.Utility.GameObjectManager<Our.PowerGeneratorBase, Our.PowerGeneratorManager>;

namespace Our {
	public class PowerGeneratorManager : GameObjectManager {
		/// <summary>
		/// Add and Update look up a line before creating one, so through them each generator–turret
		/// pair gets at most one line.
		/// </summary>
		List<PowerLine> AllPowerLines = new List<PowerLine>();

		class PowerLineVisibilityUpdate {
			public PowerLine Line;
			public float TargetVisibleLength;

			public PowerLineVisibilityUpdate(PowerLine line, float targetVisibleLength) {
				Line = line;
				TargetVisibleLength = targetVisibleLength;
			}
		}
		/// <summary>
		/// The fade methods retarget an existing entry rather than add a second one, so each line
		/// has at most one pending entry.
		/// </summary>
		List<PowerLineVisibilityUpdate> _PowerLineVisibilityUpdateList = new List<PowerLineVisibilityUpdate>();

		protected override string TAG() { return "PowerGeneratorManager: "; }
	
		public List<PowerGeneratorBase> AllPowerGenerators {
			get { return ObjectList; }
		}

		protected override void Awake()
		{
			base.Awake();
			GameObjectTag = "PowerSupply";
		}

		protected override void Start()
		{}

		private void Update() {
			// Selection is refreshed before line fades are advanced each frame.
			UpdateSpecialAbilitySelection ();

			UpdatePowerLineVisibilities ();
		}


		public void UpdateSpecialAbilitySelection() {
			CombatSceneController csc = CombatSceneController.Get();
			// Generators are touched only while a special ability is active.
			if (csc.ActiveSpecialAbility != null) {
				foreach (var powerSupply in AllPowerGenerators) {
					powerSupply.UpdateSpecialAbilitySelection(csc);
				}
			}
		}

		/// <summary>
		/// For an active prefab, Instantiate already ran the generator's Awake, so its data handler
		/// is cached before SetLevel reads it.
		/// </summary>
		public static PowerGeneratorBase SpawnPowerGenerator(PowerGeneratorDataHandlerBase data, Vector3 position, Quaternion rotation, int level) {

			GameObject go = Instantiate(data.SpawnPrefab, position, rotation) as GameObject;
			PowerGeneratorBase generator = go.GetComponent<PowerGeneratorBase>();
			generator.SetLevel (level);
			return (generator);
		}
	
		public static PowerGeneratorBase SpawnPowerGenerator(PowerGeneratorDataHandlerBase data, Vector3 position, Quaternion rotation) {

			GameObject go = Instantiate(data.SpawnPrefab, position, rotation) as GameObject;
			PowerGeneratorBase generator = go.GetComponent<PowerGeneratorBase>();
			// The level defaults to the one stored in the data's player emplacement properties.
			generator.SetLevel (data.PlayersEmplacementProperties._Level);
			return (generator);
		}

		public static PowerGeneratorBase SpawnPowerGenerator(PowerGeneratorDataHandlerBase data) {

			// Spawns at the prefab's own position and rotation.
			GameObject go = Instantiate(data.SpawnPrefab) as GameObject;
			PowerGeneratorBase generator = go.GetComponent<PowerGeneratorBase>();
			generator.SetLevel (data.PlayersEmplacementProperties._Level);
			return (generator);
		}

		public List<PowerGeneratorBase> FindPowerGenerators(TurretBase turret)
		{
			List<PowerGeneratorBase> foundPowerGenerators = new List<PowerGeneratorBase> ();

			foreach (var line in AllPowerLines) {
				if (line.Target == turret) {
					// Lines whose source is null or dead are skipped even while they are still
					// fading out.
					if (line.Source != null && line.Source.IsAlive ())
						foundPowerGenerators.Add (line.Source);
				}
			}

			return foundPowerGenerators;
		}

		public int GetMaxConnectedEnergy(TurretBase turret)
		{
			// Takes the strongest single source, not a sum, e.g. live sources with power 3 and 5
			// give 5.
			int maxEnergy = 0;

			foreach (var line in AllPowerLines) {
				if (line.Target == turret) {
					if (line.Source != null && line.Source.IsAlive ())
						maxEnergy = Mathf.Max(maxEnergy, line.Source.Power);
				}
			}

			return maxEnergy;
		}
	
		public bool IsConnected(TurretBase turret)
		{
			foreach (var line in AllPowerLines) {
				if (line.Target == turret) {
					if (line.Source != null && line.Source.IsAlive ())
						return true;
				}
			}

			return false;
		}

		PowerLine FindPowerLine(PowerGeneratorBase generator, TurretBase turret)
		{
			// Returns the first matching line, or null.
			return AllPowerLines.Find (line => line.Source == generator && line.Target == turret);
		}
	
		List<PowerLine> FindPowerLines(PowerGeneratorBase generator)
		{
			return AllPowerLines.FindAll (line => line.Source == generator);
		}
	
		List<PowerLine> FindPowerLines(TurretBase turret)
		{
			return AllPowerLines.FindAll (line => line.Target == turret);
		}

		int FindPowerLineIndex(PowerGeneratorBase generator, TurretBase turret)
		{
			return AllPowerLines.FindIndex (line => line.Source == generator && line.Target == turret);
		}

		PowerLine CreatePowerLine(PowerGeneratorBase generator, TurretBase turret)
		{
			// Without a prefab no line is made and null is returned; FadeInPowerLine ignores null.
			if (generator.PowerLinePrefab != null) {
				var line_go = Instantiate (generator.PowerLinePrefab, generator.transform.position, Quaternion.identity) as GameObject;

				// Parented under the manager rather than the generator.
				line_go.transform.parent = transform;

				PowerLine line = line_go.GetComponent<PowerLine> ();

				line.Setup (generator, turret);

				AllPowerLines.Add (line);

				return line;
			}

			return null;
		}
	
		void DestroyPowerLine(int index) {
			// An index of -1 from a failed FindIndex is ignored.
			if (index >= 0 && index < AllPowerLines.Count) {
				PowerLine line = AllPowerLines[index];
				AllPowerLines.RemoveAt(index);
				Destroy(line.gameObject);
			}
		}
	
		void FadeOutPowerLine(PowerLine line) {
			if (line == null) {
				return;
			}

			int updateIndex = _PowerLineVisibilityUpdateList.FindIndex( (l) => l.Line == line );
			if (updateIndex >= 0 && updateIndex < _PowerLineVisibilityUpdateList.Count) {
				// A line already fading is retargeted, which can reverse a fade-in midway.
				_PowerLineVisibilityUpdateList[updateIndex].TargetVisibleLength = 0.0f;
			}
			else if (line.VisibleLength > 0.0f) {
				// A line already at zero with no pending entry is left as it is.
				_PowerLineVisibilityUpdateList.Add(new PowerLineVisibilityUpdate(line, 0.0f));
			}
		}

		void FadeInPowerLine(PowerLine line) {
			if (line == null) {
				return;
			}

			int updateIndex = _PowerLineVisibilityUpdateList.FindIndex( (l) => l.Line == line );
			if (updateIndex >= 0 && updateIndex < _PowerLineVisibilityUpdateList.Count) {
				// Fading in targets the line's full Length.
				_PowerLineVisibilityUpdateList[updateIndex].TargetVisibleLength = line.Length;
			}
			else if (line.VisibleLength < line.Length) {
				_PowerLineVisibilityUpdateList.Add(new PowerLineVisibilityUpdate(line, line.Length));
			}
		}
	
		public void AddPowerLines(PowerGeneratorBase generator)
		{
			foreach (var turret in TurretManager.Get().AllTurrets) {
				// Pairing is decided by the turret's IsPoweredBy, checked against every turret.
				if (turret.IsPoweredBy (generator)) {
					var line = FindPowerLine(generator, turret);
					if (line == null) {
						line = CreatePowerLine(generator, turret);
					}
					FadeInPowerLine(line);
				}
			}
		}

		public void UpdatePowerLines(PowerGeneratorBase generator)
		{
			foreach (var turret in TurretManager.Get().AllTurrets) {
				PowerLine line = FindPowerLine (generator, turret);
				if (line != null) {
					// Existing lines are regenerated first, e.g. after either end has moved.
					line.GenerateMesh();
				}

				if (turret.IsPoweredBy (generator)) {
					if (line == null) {
						line = CreatePowerLine(generator, turret);
					}
					FadeInPowerLine(line);
				}
				else {
					// Pairs that are no longer powered fade out; FadeOutPowerLine ignores a null
					// line.
					FadeOutPowerLine(line);
				}
			}
		}

		public void RemovePowerLines(PowerGeneratorBase generator)
		{
			// Lines are only marked to fade out here; removal happens in
			// UpdatePowerLineVisibilities.
			for (int i = 0; i < AllPowerLines.Count; ++i) {
				if (AllPowerLines[i].Source == generator) {
					FadeOutPowerLine(AllPowerLines[i]);
				}
			}
		}

		public void AddPowerLines(TurretBase turret)
		{
			foreach (var generator in AllPowerGenerators) {
				// Mirror of the generator-side method, iterating generators for one turret.
				if (turret.IsPoweredBy (generator)) {
					var line = FindPowerLine(generator, turret);
					if (line == null) {
						line = CreatePowerLine(generator, turret);
					}
					FadeInPowerLine(line);
				}
			}
		}
	
		public void UpdatePowerLines(TurretBase turret)
		{
			foreach (var generator in AllPowerGenerators) {
				PowerLine line = FindPowerLine (generator, turret);
				if (line != null) {
					line.GenerateMesh();
				}

				if (turret.IsPoweredBy (generator)) {
					if (line == null) {
						line = CreatePowerLine(generator, turret);
					}
					FadeInPowerLine(line);
				}
				else {
					FadeOutPowerLine(line);
				}
			}
		}

		public void RemovePowerLines(TurretBase turret)
		{
			for (int i = 0; i < AllPowerLines.Count; ++i) {
				if (AllPowerLines[i].Target == turret) {
					FadeOutPowerLine(AllPowerLines[i]);
				}
			}
		}

		void UpdatePowerLineVisibilities() {
			for (int i = 0; i < _PowerLineVisibilityUpdateList.Count; ++i) {
				var updateInfo = _PowerLineVisibilityUpdateList[i];
				PowerLine line = updateInfo.Line;

				// Step for this frame, e.g. FadingSpeed 2 at deltaTime 0.1 gives 0.2.
				float len = Time.deltaTime * line.FadingSpeed;

				if (line.VisibleLength < updateInfo.TargetVisibleLength) {
					// Clamped so it never overshoots, e.g. 1.0 + 0.2 with target 1.1 becomes 1.1.
					float visLen = Mathf.Min (line.VisibleLength + len, updateInfo.TargetVisibleLength);
					line.SetVisibility (visLen);
				}
				else if (line.VisibleLength > updateInfo.TargetVisibleLength) {
					float visLen = Mathf.Max (line.VisibleLength - len, updateInfo.TargetVisibleLength);
					line.SetVisibility (visLen);
				}

				// The clamps pass the target itself as the final value, which lets this exact
				// comparison succeed.
				if (line.VisibleLength == updateInfo.TargetVisibleLength) {
					if (updateInfo.TargetVisibleLength == 0.0f) {
						// A finished fade-out also removes the line from AllPowerLines and
						// destroys its GameObject.
						DestroyPowerLine(AllPowerLines.FindIndex( (l) => l == line ));
					}

					_PowerLineVisibilityUpdateList.RemoveAt(i);
					// Steps back after RemoveAt so the entry shifted into slot i is not skipped.
					--i;
				}
			}
		}
	}
}
