/*
 * Defines an editor window that rescales selected particle effects and their particle children by
 * one multiplier, previews the result, and saves the rescaled objects as prefabs. When the
 * selection changes, root particle systems are snapshotted into a static parent list and their
 * particle descendants into a child list that points back to each root. Moving the slider starts a
 * short countdown in Update, and when it runs out every selected root and its children are
 * stopped, rewritten from their snapshots times the multiplier, renamed and restarted. Because
 * every write starts from the snapshot, scaling is absolute, never cumulative. OnGUI draws the
 * controls and a name/loop table of the selected roots.
 */
using UnityEngine;
using UnityEditor;
using System.Collections.Generic;
using System.IO;

public class FXQuestScaler : EditorWindow{


	private Vector2 scrollPos;

	/// <summary>
	/// Set by ShowWindow; OnGUI draws nothing while it is null and reads its position for all
	/// hand-drawn rectangles and column widths.
	/// </summary>
	public static FXQuestScaler m_Window;

	/// <summary>
	/// Counts down once per Update call while the flag below is set. A fresh slider change resets
	/// it, so scaling only runs once the slider has been still long enough.
	/// </summary>
	private int _TimeUpdateCountdown;
	private bool _isTimeUpdateCountdown = false;

	/// <summary>
	/// Current multiplier from the slider, kept between 0.1 and 10; the old value is compared each
	/// OnGUI pass to detect a change.
	/// </summary>
	private float _scaleMultiplier = 1;
	private float _scaleMultiplierOld = 1;
	private bool _autoRename = false;

	private float _maxParticleScale = 0.5f;

	/// <summary>
	/// Countdown start value. With 5, Update must run six times after the last slider change before
	/// ShowUpdatedParticles fires, because the check is "&lt; 0", not "&lt;= 0".
	/// </summary>
	private int _TimeUpdate = 5;

	/// <summary>
	/// Static, so entries survive across window instances. Parent entries are only flagged
	/// unselected, not dropped, when the selection changes. Each child entry's m_ParentGameObject
	/// is the root it was found under.
	/// </summary>
	static List<ParticleInfo> ParentParticleList = new List<ParticleInfo>();
	static List<ParticleInfo> ChildParticleList = new List<ParticleInfo>();

	/// <summary>
	/// Selects the given object only when nothing else is selected, then opens the window and
	/// rebuilds the lists so it opens already filled in.
	/// </summary>
	public static void ShowWindow(GameObject pGameObject){

		if(Selection.objects.Length == 0)
		{
			Selection.objects = new Object[]{pGameObject};
		}

		ShowWindow();

		UpdateSelection();
	}

	/// <summary>
	/// The same entry point is reachable from a ParticleSystem component's context menu and from
	/// the Window menu, where "%e" binds Ctrl/Cmd+E.
	/// </summary>
	[MenuItem ("CONTEXT/ParticleSystem/FX Quest Scaler")]
	[MenuItem ("Window/FX Quest/Scaler %e")]
	static void ShowScalerWindow(){
		ShowWindow();		
	}

	public static void ShowWindow(){
		// Get existing open window or if none, make a new one:
		m_Window = (FXQuestScaler)EditorWindow.GetWindow (typeof (FXQuestScaler), false, "FX Quest Scaler");
		m_Window.minSize = new Vector2(250,120);
		m_Window.autoRepaintOnSceneChange = true;
		m_Window.Show ();
	}

	void  OnSelectionChange (){
		UpdateSelection();
	}

	/// <summary>
	/// Clears the selected flag on every known root, then re-marks or adds roots found in the
	/// current selection, so roots deselected since the last call stay in the list hidden.
	/// </summary>
	public static void UpdateSelection(){
		foreach(ParticleInfo pi in ParentParticleList)
			pi.m_Selected = false;

		foreach(Object item in Selection.objects)
		{
			// Project assets and folders have an asset path while scene objects have an empty one.
			// Both checks skip everything except scene objects.
			string location = AssetDatabase.GetAssetPath (item);
			
			if(Directory.Exists(location))
				continue;
			
			if (location.Length > 0){

				continue;
			}
			
			ParticleSystem particles = ((GameObject)item).GetComponent<ParticleSystem>();
			
			if (particles)
			{
				// Only the topmost particle system is kept as a parent. Selecting a nested system
				// whose ancestor also has a ParticleSystem adds nothing.
				if(IsSelectedObjectRootOfParticle(particles.gameObject))
				{
					bool IsAlreadyInList = false;
					foreach(ParticleInfo pi in ParentParticleList){
						if(pi.m_GameObject == particles.gameObject ){
							pi.m_Selected = true;
							IsAlreadyInList = true;
							break;
						}
					}
					if(!IsAlreadyInList){
						ParticleInfo pi = new ParticleInfo();
						// Snapshot the unscaled values once, on first sight. Later multipliers are
						// always applied to this snapshot, not to the current, already scaled
						// values.
						GetParticleInfo(pi, particles, null);

						pi.m_Selected =true; 
						ParentParticleList.Add(pi); 

						
						// Only direct children that have a ParticleSystem start a descent. Every
						// child found records this root as its parent.
						foreach(Transform trans in pi.m_GameObject.transform){
							ParticleSystem particlesSys = trans.GetComponent<ParticleSystem>();
							
							if( particlesSys != null )  
							{  
								RecursiveAddChildParticle( trans,pi.m_GameObject );
							} 
						}
					}

				}
			}
		}

		// Also drops entries whose objects were destroyed before sorting, so the GUI and scaling
		// never touch a missing object from these lists.
		SortParentParticleList();
	}

	/// <summary>
	/// Walks up through every ancestor. For example, Root(PS) &gt; Holder &gt; Spark(PS) gives
	/// false for Spark and true for Root.
	/// </summary>
	public static bool IsSelectedObjectRootOfParticle(GameObject gameObject){
		bool isRoot = true;
		for(Transform trans = gameObject.transform.parent; trans != null; trans = trans.parent){
			ParticleSystem particlesSys = trans.gameObject.GetComponent<ParticleSystem>();			
			if( particlesSys )  
			{  
				isRoot = false;
				break;
			} 
		}

		return isRoot;
	}

	public static void RemoveUnseletedItemFromParentList(){
		
	
		
		// Runs backwards so RemoveAt does not shift entries that have not been checked yet. Each
		// removed root also takes its child entries with it.
		for(int i = ParentParticleList.Count-1; i >= 0; i--)
		{	
			bool IsTheItemStillSelected = false;

			foreach(Object item in Selection.objects)
			{
				string location = AssetDatabase.GetAssetPath (item);
				
				if(Directory.Exists(location))
					continue;
				
				if (location.Length > 0){
					
					continue;
				}
				
				ParticleSystem particles = ((GameObject)item).GetComponent<ParticleSystem>();
				
				if (particles)
				{  
					if(ParentParticleList[i].m_GameObject == particles.gameObject ){
						IsTheItemStillSelected = true;
						break;
					}
				}
			}
			if(!IsTheItemStillSelected){
				RemoveChildParticleList(ParentParticleList[i].m_GameObject);
				ParentParticleList.RemoveAt(i);
			}
		}
		
	}

	public static void RemoveChildParticleList(GameObject ParentGameObject){


		// Removes every child entry recorded under this root, iterating backwards for the same
		// index-shifting reason.
		for(int i = ChildParticleList.Count-1; i >= 0; i--){
			if(ChildParticleList[i].m_ParentGameObject == ParentGameObject){
				ChildParticleList.RemoveAt(i);		
			}
		}
	}


	public static void SortParentParticleList(){


		for(int i = ParentParticleList.Count-1; i >= 0; i--)
		{	
			// Unity's overloaded == reports a destroyed object as null, so these loops prune
			// entries whose scene object has since been deleted.
			if(ParentParticleList[i].m_GameObject == null)
			{
				Debug.Log("ParentParticleList[i].m_GameObject="+ParentParticleList[i].m_GameObject);
				ParentParticleList.RemoveAt(i);
			}
		}
		for(int i = ChildParticleList.Count-1; i >= 0; i--)
		{	
			if(ChildParticleList[i].m_GameObject == null)
			{
				Debug.Log("ChildParticleList[i].m_GameObject="+ChildParticleList[i].m_GameObject);
				ChildParticleList.RemoveAt(i);
			}
		}
	

		ParticleInfo PInfo=null;

		// Swap sort into ascending name order with the current culture's comparison. After pass i,
		// slot i holds the smallest name among i..end, e.g. "Smoke","Fire","Ash" becomes
		// "Ash","Fire","Smoke".
		for(int i = 0; i < ParentParticleList.Count; i++){
			for(int j = i; j < ParentParticleList.Count; j++){
				if(string.Compare(ParentParticleList[i].m_GameObject.name, ParentParticleList[j].m_GameObject.name) > 0)
				{
					PInfo = ParentParticleList[i];
					ParentParticleList[i] = ParentParticleList[j];
					ParentParticleList[j] = PInfo;
				}
			}
		}
	}
	
	/// <summary>
	/// Adds this transform's particle system if no child entry already holds the same GameObject,
	/// then descends only into children that have a ParticleSystem. A child without one stops the
	/// descent, so particle systems beneath it are not collected.
	/// </summary>
	public static void RecursiveAddChildParticle(Transform trans, GameObject MostParentObject){
		
		ParticleSystem particlesSys = trans.gameObject.GetComponent<ParticleSystem>();
		
		if( particlesSys != null )  
		{  
			bool IsAlreadyInList = false;
			foreach(ParticleInfo pi in ChildParticleList){
				if(pi.m_GameObject == particlesSys.gameObject ){
					IsAlreadyInList = true;
					break;
				}
			}
			if(!IsAlreadyInList){
				ParticleInfo pi = new ParticleInfo();
				// MostParentObject is passed unchanged through every level, so deep descendants
				// point at the root, not their direct parent.
				GetParticleInfo(pi, particlesSys, MostParentObject);
				ChildParticleList.Add(pi);
			}
		} 
		
		foreach(Transform child in trans){
			
			ParticleSystem childParticlesSys = child.GetComponent<ParticleSystem>();
			
			if( childParticlesSys != null )  
			{  
				RecursiveAddChildParticle( child  ,MostParentObject);
			} 
		} 
	}


	void OnInspectorUpdate()
	{
	}

	/// <summary>
	/// Delays rescaling until the slider settles, so dragging does not rewrite every particle
	/// system on each tick.
	/// </summary>
	void Update(){
		if(_isTimeUpdateCountdown){
			_TimeUpdateCountdown--;
			if(_TimeUpdateCountdown < 0){
				_isTimeUpdateCountdown = false;
				// Reloaded so the next slider change starts from the full count even if OnGUI has
				// not reset it.
				_TimeUpdateCountdown = _TimeUpdate;
				ShowUpdatedParticles();
			}
		}
	}
	
	void OnGUI () {		
		if(m_Window == null)
			return;
		// Greys out all controls drawn below while nothing is selected; the matching reset to
		// enabled is the last step of OnGUI.
		if(Selection.objects.Length == 0){
			GUI.enabled = false;
		} else {
			GUI.enabled = true;
		}

		Rect winRect = m_Window.position;

		Vector3[] DrawPos = new Vector3[4];

		// Changes the shared editor styles themselves, not copies, so the centring also affects
		// other editor GUI that uses these styles.
		EditorStyles.boldLabel.alignment = TextAnchor.MiddleCenter;
		EditorStyles.miniLabel.alignment = TextAnchor.MiddleCenter;
	
		EditorGUILayout.Space();
		EditorGUILayout.BeginHorizontal();
		Handles.BeginGUI();
		
		// Header band drawn in window pixels with fixed heights (0 to 28 here, 118 to 146 below),
		// matched to the layout spacing; adding or removing controls above moves the labels but
		// not these bands.
		DrawPos[0] = new Vector3(0f,0f,0);
		DrawPos[1] = new Vector3(winRect.width,0f,0);
		DrawPos[2] = new Vector3(winRect.width,28f,0);
		DrawPos[3] = new Vector3(0f,28f,0);
		Handles.DrawSolidRectangleWithOutline(DrawPos, new Color (0.88f, 0.88f, 0.88f, 0.15f), new Color (0.57f, 0.57f, 0.57f, 1f));
		Handles.EndGUI();

		EditorGUILayout.LabelField("Scale", EditorStyles.boldLabel);
		EditorGUILayout.EndHorizontal();
		EditorGUILayout.Space();
		
		EditorGUILayout.Space();
		
			
			EditorGUILayout.BeginHorizontal();

			_scaleMultiplier = EditorGUILayout.Slider(_scaleMultiplier, 0.1f, 10);

			if(GUILayout.Button("Play",  EditorStyles.miniButtonMid)){
				playParticles();
			}
			if(GUILayout.Button("Stop",  EditorStyles.miniButtonRight)){
				stopParticles();
			}
			EditorGUILayout.EndHorizontal();
			
		// Arms the countdown; each further change while dragging resets it to the full count.
		if(_scaleMultiplier != _scaleMultiplierOld){
			_scaleMultiplierOld = _scaleMultiplier;
			_TimeUpdateCountdown = _TimeUpdate;
			_isTimeUpdateCountdown = true;
		}
		
		EditorGUILayout.Space();
		
		EditorGUILayout.BeginHorizontal();
		
		if(GUILayout.Button("Save as Prefabs")){
			SaveAsPrefab();
		}
		EditorGUILayout.EndHorizontal();
		// The label matches the folder SaveAsPrefab writes to under Assets.
		EditorGUILayout.LabelField("Prefabs saved to \"FX Quest/_Prefabs/Rescale\"",EditorStyles.miniLabel);
		
		EditorGUILayout.Space();
		EditorGUILayout.Space();
		EditorGUILayout.Space();

	
		EditorGUILayout.BeginHorizontal();
		Handles.BeginGUI();

		DrawPos[0] =new Vector3(0f,118f,0);
		DrawPos[1] =new Vector3(winRect.width,118f,0);
		DrawPos[2] =new Vector3(winRect.width,146f,0);
		DrawPos[3] =new Vector3(0f,146f,0);
		Handles.DrawSolidRectangleWithOutline(DrawPos, new Color (0.88f, 0.88f, 0.88f, 0.15f), new Color (0.57f, 0.57f, 0.57f, 1f));
		Handles.EndGUI();
		EditorGUILayout.LabelField("Selected ParticleSystem objects", EditorStyles.boldLabel);
		EditorGUILayout.EndHorizontal();
		
		EditorGUILayout.Space();	
	
		EditorGUILayout.BeginHorizontal();
		// The scroll view is as tall as the whole window. The table inside is laid out by hand,
		// and its coordinates are relative to the scroll area.
		scrollPos = EditorGUILayout.BeginScrollView(scrollPos, GUILayout.Height(winRect.height));
		float ItemHeight = 18;

		int count = 0;			
		
			foreach(ParticleInfo pi in ParentParticleList){
				if(pi.m_Selected){
					count ++;
				}
			}


			// One 18-pixel header row plus one row per selected root. With 3 selected roots the
			// table is 72 pixels tall.
			float AreaHeight = (count+1) * ItemHeight;
			Handles.BeginGUI();


		
		// Stripes every even index starting at the header: i=0 is the brighter header band, then
		// rows 2, 4 and so on get a faint fill.
		for(int i = 0; i<count; i++){
			if(i%2==0){
				
				float thisY = i*ItemHeight;
				float nextY = thisY+ItemHeight;
				
				DrawPos[0] = new Vector3(3,thisY,0);
				DrawPos[1] = new Vector3(winRect.width-1,thisY,0);
				DrawPos[2] = new Vector3(winRect.width-1,nextY,0);
				DrawPos[3] = new Vector3(3,nextY,0);
				
				if(i==0){
					Handles.DrawSolidRectangleWithOutline(DrawPos, new Color (1f, 1f, 1f, 0.15f), new Color (0.5f, 0.5f, 0.5f, 0.5f));
				} else {
					Handles.DrawSolidRectangleWithOutline(DrawPos, new Color (1f, 1f, 1f, 0.05f), new Color (0.75f, 0.75f, 0.75f, 0f));
				}

			}
		}


		Color temp = Handles.color;
		Handles.color = new Color (0.5f, 0.5f, 0.5f, 0.5f);
		Handles.DrawLine(new Vector2(0,0),new Vector2(winRect.width,0));
		Handles.DrawLine(new Vector2(0,ItemHeight),new Vector2(winRect.width,ItemHeight));
		
		Handles.DrawLine(new Vector2(2,0),new Vector2(2,AreaHeight));
		// Column divider 35 pixels from the right edge, matching the widths of the two GUILayout
		// areas below.
		Handles.DrawLine(new Vector2(winRect.width-35,0),new Vector2(winRect.width-35,AreaHeight));
		Handles.DrawLine(new Vector2(winRect.width,0),new Vector2(winRect.width,AreaHeight));
		Handles.DrawLine(new Vector2(0,AreaHeight),new Vector2(winRect.width,AreaHeight));
		

		Handles.color = temp;
		Handles.EndGUI();
		
		EditorGUILayout.BeginHorizontal(GUILayout.Width(winRect.width));

		
		
			GUILayout.BeginArea(new Rect(0,0,winRect.width-35,AreaHeight));
			
			
			EditorGUILayout.BeginVertical();
			
			// Keeps a copy of the shared label style so its alignment can be put back after this
			// column changes EditorStyles.label.
			GUIStyle tempTextStyle = new GUIStyle(EditorStyles.label);
			
			EditorStyles.label.alignment = TextAnchor.MiddleCenter;
			EditorGUILayout.LabelField("name",EditorStyles.label);
			// Rows are drawn in ParentParticleList order, which the sort keeps alphabetical, and
			// the loop column below walks the same list with the same filter so rows line up.
			foreach(ParticleInfo pi in ParentParticleList){
				if(pi.m_Selected){
					EditorStyles.label.alignment = TextAnchor.MiddleLeft;
					EditorGUILayout.LabelField("   "+pi.m_GameObject.name,EditorStyles.label);
				}
			}
			EditorStyles.label.alignment = tempTextStyle.alignment;
			
			EditorGUILayout.EndVertical();
			
			GUILayout.EndArea();






			GUILayout.BeginArea(new Rect(winRect.width-35,0,35,AreaHeight));
		
		
			EditorGUILayout.BeginVertical();

			tempTextStyle = new GUIStyle(EditorStyles.label);
		
		
		
			EditorStyles.label.alignment = TextAnchor.MiddleCenter;
			EditorGUILayout.LabelField("loop", EditorStyles.label);
		
			foreach(ParticleInfo pi in ParentParticleList){
				if(pi.m_Selected){
					
					ParticleSystem particles = pi.m_GameObject.GetComponent<ParticleSystem>();
					
					if (particles)
					{
						// A selected root without a ParticleSystem component gets no loop label,
						// which would shift the later rows of this column against the name column.
						if(particles.loop){
							EditorStyles.label.alignment = TextAnchor.MiddleCenter;
							EditorGUILayout.LabelField("yes", EditorStyles.label);
						} else {
							EditorStyles.label.alignment = TextAnchor.MiddleCenter;
							EditorGUILayout.LabelField("no", EditorStyles.label);
						}
					}
				}
			}
		
		
		
			EditorStyles.label.alignment = tempTextStyle.alignment;
		
			EditorGUILayout.EndVertical();
		
			GUILayout.EndArea();
		
		
		


		EditorGUILayout.EndHorizontal();



		EditorGUILayout.EndScrollView();
		EditorGUILayout.EndHorizontal();

		GUI.enabled = true;
	}
	
	
	/// <summary>
	/// Three passes over the selected roots: stop non-looping systems, rescale roots and their
	/// children from snapshots, then play the non-looping ones again so the preview restarts at the
	/// new size. Looping systems are rescaled while running.
	/// </summary>
	void ShowUpdatedParticles(){
		
		
		foreach(ParticleInfo pi in ParentParticleList){
			ParticleSystem particles = pi.m_GameObject.GetComponent<ParticleSystem>();
			
			
			if (particles && pi.m_Selected)
			{
				
				if(particles.loop == false){
					particles.Stop();
				}
				
				
				foreach(ParticleInfo pi2 in ChildParticleList){
					if(pi2.m_ParentGameObject == pi.m_GameObject){
						
						ParticleSystem particlesChild = pi2.m_GameObject.GetComponent<ParticleSystem>();
						
						if (particlesChild && particlesChild.loop == false)
							particlesChild.Stop();
					}
				}
				
			}
		}
		
		foreach(ParticleInfo pi in ParentParticleList){
			if(pi.m_Selected){
				// The root passes true so its own local position is left alone, while children,
				// passing false, have their offsets scaled to keep the effect's layout
				// proportional.
				scaleParticle(pi, true);
				// Built from the snapshotted name, so the suffix is replaced, not stacked: "Fire"
				// at 1.5 becomes "Fire (S=1.50)", and later at 2 becomes "Fire (S=2.00)".
				pi.m_GameObject.name = pi.m_OriginalName+" (S="+_scaleMultiplier.ToString("0.00") +")";
		
				foreach(ParticleInfo pi2 in ChildParticleList){
					if(pi2.m_ParentGameObject == pi.m_GameObject){
						scaleParticle(pi2, false);
					}
				}
			}
		}
		
		
		foreach(ParticleInfo pi in ParentParticleList){
			
			ParticleSystem particles = pi.m_GameObject.GetComponent<ParticleSystem>();
			
			
			if (particles && pi.m_Selected)
			{
				
				if(particles.loop == false){
					particles.Play();
				}
				
				
				foreach(ParticleInfo pi2 in ChildParticleList){
					if(pi2.m_ParentGameObject == pi.m_GameObject){
						
						ParticleSystem particlesChild = pi2.m_GameObject.GetComponent<ParticleSystem>();
						
						if (particlesChild && particlesChild.loop == false)
							particlesChild.Play();
					}
				}
				
			}
		}
	}
	
	/// <summary>
	/// Needs at least one selected GameObject, but saves the selected entries of
	/// ParentParticleList, each under its current name, so a rescaled root is written as e.g. "Fire
	/// (S=1.50).prefab".
	/// </summary>
	private void SaveAsPrefab(){
		
		
		
		if (Selection.gameObjects.Length > 0)
		{
			
			string localPath = "FX Quest/_Prefabs/Rescale/";
			
			// make sure directory exists
			if (!Directory.Exists(Application.dataPath + "/"+localPath))
				Directory.CreateDirectory(Application.dataPath + "/" + localPath);
			
			
			// if valid directory, create prefabs
			if (localPath.Length > 0)
			{
				// Once the user picks Cancel, remaining roots are skipped without prompting, while
				// prefabs already written in this call stay written.
				var cancelled = false;

				foreach(ParticleInfo pi in ParentParticleList){

					if(pi.m_Selected){
					
						GameObject go = pi.m_GameObject;
						
						if (!cancelled)
						{
							// We need to check if the prefab already exists, and ask if the user wants to replace it.
							GameObject exists = AssetDatabase.LoadAssetAtPath("Assets/" + localPath +(pi.m_GameObject.name) + ".prefab", typeof(GameObject)) as GameObject;
							if (exists)
							{
								// DisplayDialogComplex returns 0, 1 or 2 for the three buttons in
								// the order given, which the cases below map to overwrite, skip
								// and stop.
								var dialogResult = EditorUtility.DisplayDialogComplex("Are you sure?",
							                                                      string.Empty + go.name + ".prefab already exists. Do you want to overwrite it?",
							                                                      "Yes",
							                                                      "No", "Cancel");
								switch (dialogResult)
								{
								case 0: // Yes
									CreateNew(go, "Assets/" + localPath + go.name + ".prefab");
									break;
								case 1: // No
									break;
								case 2: // Cancel
									cancelled = true;
									break;
								default:
									Debug.LogError("Unrecognized option.");
									break;
								}
							}
							else
							{
								CreateNew(go, "Assets/" + localPath + go.name + ".prefab");
							}
						}
					}
				}
			}
		}
		else
			Debug.LogWarning("No GameObjects Selected");
	}
	
	static private void CreateNew(GameObject obj, string localPath)
	{
		// Creates an empty prefab asset at the path, then fills it from the scene object and links
		// that object to the new prefab.
		Object prefab = PrefabUtility.CreateEmptyPrefab(localPath);
		PrefabUtility.ReplacePrefab(obj, prefab, ReplacePrefabOptions.ConnectToPrefab);
	}
	
	void updateParticles(){
		foreach(GameObject go in Selection.gameObjects) {
			
			// Find all Particle Systems
			ParticleSystem[] particles = go.GetComponentsInChildren<ParticleSystem>();
			
			foreach(var part in particles){
				part.Stop();
				part.Play();
			}
		}
	}
	
	void stopParticles(){
		foreach(GameObject go in Selection.gameObjects) {
			
			// Find all Particle Systems
			ParticleSystem[] particles = go.GetComponentsInChildren<ParticleSystem>();
			
			foreach(var part in particles){
				part.Stop();
			}
		}
	}
	
	void playParticles(){
		foreach(GameObject go in Selection.gameObjects) {
			
			// Find all Particle Systems
			ParticleSystem[] particles = go.GetComponentsInChildren<ParticleSystem>();
			
			foreach(var part in particles){
				part.Play();
			}
		}
	}
	
	/// <summary>
	/// Sets the renderer's maximum particle size on every particle system under each selected
	/// GameObject, stopping before the change and playing after it.
	/// </summary>
	void maxScale(){

		foreach(GameObject go in Selection.gameObjects) {
			
			// Find all Particle Systems
			ParticleSystemRenderer[] particleRenderers = go.GetComponentsInChildren<ParticleSystemRenderer>();
			
			foreach(var partren in particleRenderers){
				partren.GetComponent<ParticleSystem>().Stop();
				partren.maxParticleSize = _maxParticleScale;
				partren.GetComponent<ParticleSystem>().Play();
			}
		}

	}
	
	/// <summary>
	/// Copies the unscaled values that scaleParticle later multiplies, reading module settings
	/// through the same serialized property paths it writes, plus name, position and hierarchy
	/// links. Fills and returns the same object it was given.
	/// </summary>
	static ParticleInfo GetParticleInfo(ParticleInfo store, ParticleSystem particles, GameObject ParentGameObject){
		
		SerializedObject serializedObject = new SerializedObject(particles);
		
		store.m_OriginalName = particles.gameObject.name;
		store.m_GameObject = particles.gameObject;
		store.m_ParentGameObject = ParentGameObject;
		
		// Only used for child entries; roots keep their position when scaled.
		store.LocalPosition = particles.transform.localPosition;
		
		store.startSize = particles.startSize;
		store.gravityModifier = particles.gravityModifier;
		store.startSpeed = particles.startSpeed;
		
		store.ShapeModule_boxX = serializedObject.FindProperty("ShapeModule.boxX").floatValue;
		store.ShapeModule_boxY = serializedObject.FindProperty("ShapeModule.boxY").floatValue;
		store.ShapeModule_boxZ = serializedObject.FindProperty("ShapeModule.boxZ").floatValue;
		store.ShapeModule_radius = serializedObject.FindProperty("ShapeModule.radius").floatValue;
		
		store.VelocityModule_x_scalar = serializedObject.FindProperty("VelocityModule.x.scalar").floatValue;
		store.VelocityModule_y_scalar = serializedObject.FindProperty("VelocityModule.y.scalar").floatValue;
		store.VelocityModule_z_scalar = serializedObject.FindProperty("VelocityModule.z.scalar").floatValue;
		
		store.VelocityModule_x_minCurve = serializedObject.FindProperty("VelocityModule.x.minCurve").animationCurveValue;
		store.VelocityModule_x_maxCurve = serializedObject.FindProperty("VelocityModule.x.maxCurve").animationCurveValue;
		
		store.VelocityModule_y_minCurve = serializedObject.FindProperty("VelocityModule.y.minCurve").animationCurveValue;
		store.VelocityModule_y_maxCurve = serializedObject.FindProperty("VelocityModule.y.maxCurve").animationCurveValue;
		
		store.VelocityModule_z_minCurve = serializedObject.FindProperty("VelocityModule.z.minCurve").animationCurveValue;
		store.VelocityModule_z_maxCurve = serializedObject.FindProperty("VelocityModule.z.maxCurve").animationCurveValue;
		
		
		store.ClampVelocityModule_x_scalar = serializedObject.FindProperty("ClampVelocityModule.x.scalar").floatValue;
		store.ClampVelocityModule_y_scalar = serializedObject.FindProperty("ClampVelocityModule.y.scalar").floatValue;
		store.ClampVelocityModule_z_scalar = serializedObject.FindProperty("ClampVelocityModule.z.scalar").floatValue;
		store.ClampVelocityModule_magnitude_scalar = serializedObject.FindProperty("ClampVelocityModule.magnitude.scalar").floatValue;
		
		store.ClampVelocityModule_x_minCurve = serializedObject.FindProperty("ClampVelocityModule.x.minCurve").animationCurveValue;
		store.ClampVelocityModule_x_maxCurve = serializedObject.FindProperty("ClampVelocityModule.x.maxCurve").animationCurveValue;
		
		store.ClampVelocityModule_y_minCurve = serializedObject.FindProperty("ClampVelocityModule.y.minCurve").animationCurveValue;
		store.ClampVelocityModule_y_maxCurve = serializedObject.FindProperty("ClampVelocityModule.y.maxCurve").animationCurveValue;
		
		store.ClampVelocityModule_z_minCurve = serializedObject.FindProperty("ClampVelocityModule.z.minCurve").animationCurveValue;
		store.ClampVelocityModule_z_maxCurve = serializedObject.FindProperty("ClampVelocityModule.z.maxCurve").animationCurveValue;
		                                                                                                                         
		store.ClampVelocityModule_magnitude_minCurve = serializedObject.FindProperty("ClampVelocityModule.magnitude.minCurve").animationCurveValue;
		store.ClampVelocityModule_magnitude_maxCurve = serializedObject.FindProperty("ClampVelocityModule.magnitude.maxCurve").animationCurveValue;
		
		store.ForceModule_x_scalar = serializedObject.FindProperty("ForceModule.x.scalar").floatValue;
		store.ForceModule_y_scalar = serializedObject.FindProperty("ForceModule.y.scalar").floatValue;
		store.ForceModule_z_scalar = serializedObject.FindProperty("ForceModule.z.scalar").floatValue;
		
		store.ForceModule_x_minCurve = serializedObject.FindProperty("ForceModule.x.minCurve").animationCurveValue;
		store.ForceModule_x_maxCurve = serializedObject.FindProperty("ForceModule.x.maxCurve").animationCurveValue;
		
		store.ForceModule_y_minCurve = serializedObject.FindProperty("ForceModule.y.minCurve").animationCurveValue;
		store.ForceModule_y_maxCurve = serializedObject.FindProperty("ForceModule.y.maxCurve").animationCurveValue;
		
		store.ForceModule_z_minCurve = serializedObject.FindProperty("ForceModule.z.minCurve").animationCurveValue;
		store.ForceModule_z_maxCurve = serializedObject.FindProperty("ForceModule.z.maxCurve").animationCurveValue;
 		
		return store;
	}
	
	/// <summary>
	/// Writes every snapshotted value back times the multiplier, e.g. a startSize of 2 at
	/// multiplier 1.5 becomes 3, and moving to 0.5 gives 1, never 1.5. Returns early if the
	/// component has been removed since the snapshot.
	/// </summary>
	void scaleParticle(ParticleInfo PSInfo, bool isParent){
		
		ParticleSystem particles = PSInfo.m_GameObject.GetComponent<ParticleSystem>();
		
		if(particles == null)
			return;

		if(isParent == false){
			particles.transform.localPosition=PSInfo.LocalPosition*_scaleMultiplier;
		}

		particles.startSize = PSInfo.startSize*_scaleMultiplier;
		particles.gravityModifier = PSInfo.gravityModifier*_scaleMultiplier;
		particles.startSpeed = PSInfo.startSpeed*_scaleMultiplier;
		
		// Module values are changed through serialized properties, which only take effect when
		// ApplyModifiedProperties runs at the end.
		SerializedObject serializedObject = new SerializedObject(particles);
		
		serializedObject.FindProperty("ShapeModule.boxX").floatValue = PSInfo.ShapeModule_boxX*_scaleMultiplier;
		serializedObject.FindProperty("ShapeModule.boxY").floatValue = PSInfo.ShapeModule_boxY*_scaleMultiplier;
		serializedObject.FindProperty("ShapeModule.boxZ").floatValue = PSInfo.ShapeModule_boxZ*_scaleMultiplier;
		serializedObject.FindProperty("ShapeModule.radius").floatValue = PSInfo.ShapeModule_radius*_scaleMultiplier;
		
		serializedObject.FindProperty("VelocityModule.x.scalar").floatValue = PSInfo.VelocityModule_x_scalar*_scaleMultiplier;
		serializedObject.FindProperty("VelocityModule.y.scalar").floatValue = PSInfo.VelocityModule_y_scalar*_scaleMultiplier;
		serializedObject.FindProperty("VelocityModule.z.scalar").floatValue = PSInfo.VelocityModule_z_scalar*_scaleMultiplier;
		
		// Curves are rebuilt key by key from the snapshot curve, so curve-mode values scale the
		// same way as their scalar forms.
		scaleCurve(PSInfo.VelocityModule_x_minCurve, serializedObject.FindProperty("VelocityModule.x.minCurve"));
		scaleCurve(PSInfo.VelocityModule_x_maxCurve, serializedObject.FindProperty("VelocityModule.x.maxCurve"));

		scaleCurve(PSInfo.VelocityModule_y_minCurve, serializedObject.FindProperty("VelocityModule.y.minCurve"));
		scaleCurve(PSInfo.VelocityModule_y_maxCurve, serializedObject.FindProperty("VelocityModule.y.maxCurve"));
		
		scaleCurve(PSInfo.VelocityModule_z_minCurve, serializedObject.FindProperty("VelocityModule.z.minCurve"));
		scaleCurve(PSInfo.VelocityModule_z_maxCurve, serializedObject.FindProperty("VelocityModule.z.maxCurve"));


		serializedObject.FindProperty("ClampVelocityModule.x.scalar").floatValue = PSInfo.ClampVelocityModule_x_scalar*_scaleMultiplier;
		serializedObject.FindProperty("ClampVelocityModule.y.scalar").floatValue = PSInfo.ClampVelocityModule_y_scalar*_scaleMultiplier;
		serializedObject.FindProperty("ClampVelocityModule.z.scalar").floatValue = PSInfo.ClampVelocityModule_z_scalar*_scaleMultiplier;
		serializedObject.FindProperty("ClampVelocityModule.magnitude.scalar").floatValue = PSInfo.ClampVelocityModule_magnitude_scalar*_scaleMultiplier;

		
		scaleCurve(PSInfo.ClampVelocityModule_x_minCurve, serializedObject.FindProperty("ClampVelocityModule.x.minCurve"));
		scaleCurve(PSInfo.ClampVelocityModule_x_maxCurve, serializedObject.FindProperty("ClampVelocityModule.x.maxCurve"));
		
		scaleCurve(PSInfo.ClampVelocityModule_y_minCurve, serializedObject.FindProperty("ClampVelocityModule.y.minCurve"));
		scaleCurve(PSInfo.ClampVelocityModule_y_maxCurve, serializedObject.FindProperty("ClampVelocityModule.y.maxCurve"));
		
		scaleCurve(PSInfo.ClampVelocityModule_z_minCurve, serializedObject.FindProperty("ClampVelocityModule.z.minCurve"));
		scaleCurve(PSInfo.ClampVelocityModule_z_maxCurve, serializedObject.FindProperty("ClampVelocityModule.z.maxCurve"));
		
		scaleCurve(PSInfo.ClampVelocityModule_magnitude_minCurve, serializedObject.FindProperty("ClampVelocityModule.magnitude.minCurve"));
		scaleCurve(PSInfo.ClampVelocityModule_magnitude_maxCurve, serializedObject.FindProperty("ClampVelocityModule.magnitude.maxCurve"));


		serializedObject.FindProperty("ForceModule.x.scalar").floatValue = PSInfo.ForceModule_x_scalar*_scaleMultiplier;
		serializedObject.FindProperty("ForceModule.y.scalar").floatValue = PSInfo.ForceModule_y_scalar*_scaleMultiplier;
		serializedObject.FindProperty("ForceModule.z.scalar").floatValue = PSInfo.ForceModule_z_scalar*_scaleMultiplier;
		
		scaleCurve(PSInfo.ForceModule_x_minCurve, serializedObject.FindProperty("ForceModule.x.minCurve"));
		scaleCurve(PSInfo.ForceModule_x_maxCurve, serializedObject.FindProperty("ForceModule.x.maxCurve"));
		
		scaleCurve(PSInfo.ForceModule_y_minCurve, serializedObject.FindProperty("ForceModule.y.minCurve"));
		scaleCurve(PSInfo.ForceModule_y_maxCurve, serializedObject.FindProperty("ForceModule.y.maxCurve"));
		
		scaleCurve(PSInfo.ForceModule_z_minCurve, serializedObject.FindProperty("ForceModule.z.minCurve"));
		scaleCurve(PSInfo.ForceModule_z_maxCurve, serializedObject.FindProperty("ForceModule.z.maxCurve"));

		// Commits every serialized change made above in one step; without it only the direct
		// startSize, gravity and speed changes would stick.
		serializedObject.ApplyModifiedProperties();
		
	}
	/// <summary>
	/// Scales each key value of the property's curve from the key at the same index in the original
	/// curve, so both curves are expected to have the same number of keys. The curve and its keys
	/// are copies, so the scaled keys go back into the curve and the curve into its property.
	/// </summary>
	void scaleCurve(AnimationCurve originalCurve, SerializedProperty property){
		AnimationCurve curve = property.animationCurveValue;
		Keyframe[] keys = curve.keys;
		for(int i = 0; i < keys.Length; i++) {
			keys[i].value = originalCurve.keys[i].value*_scaleMultiplier;
		}
		curve.keys = keys;
		property.animationCurveValue = curve;
	}
	void scaleCurve(AnimationCurve curve){
		for(int i = 0; i < curve.keys.Length; i++) {
			curve.keys[i].value = curve.keys[i].value*_scaleMultiplier;
		}
	}


	// Check if every selected object has a particle system
	public static bool CheckIsThisItemParticleSystem ()
	{
		// Returns false for an empty selection and on the first selected item without a
		// ParticleSystem, so true needs every item to have one.
		if(Selection.objects.Length == 0)
			return false;

		for(int i = 0; i < Selection.objects.Length; i++) {
			GameObject go = (GameObject)Selection.objects[i];
			ParticleSystem particles = go.GetComponent<ParticleSystem>();
			if(particles == null)
			{
				return false;
			}
		}
		
		return true;
	}



	
}
