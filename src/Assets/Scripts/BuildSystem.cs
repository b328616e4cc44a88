/*
 * Manages grid-based building: a world cell (x, y, z) maps to position (x*GRIDSIZE, y*GRID_Y,
 * z*GRIDSIZE), and every placed piece is tracked in the build list with its grid cell and
 * rotation. Each frame in build mode, Update runs updateBuilding, which raycasts from the screen
 * centre to pick a cell. canPlace then checks that cell against the placed pieces, trying up to
 * four rotations, and a click calls spawnOnGrid to create the piece and record it. A translucent
 * preview copy (tempObject) shows the current choice, tinted green or red depending on whether the
 * inventory can pay for it. The piece types the player can cycle through come from the buildables
 * prefab list filled in Init, and those lookups only work after Init has run.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class BuildSystem : ISystem
{
    /// <summary>
    /// Set by Init, so it is null until Init has run.
    /// </summary>
    public static BuildSystem Singleton;

    /// <summary>
    /// Horizontal size of one cell in world units, used for x and z in spawnOnGrid.
    /// </summary>
    public static float GRIDSIZE = 1.0f;
    /// <summary>
    /// Vertical size of one level. For example, gridY 2 is placed at world y 4.0, and
    /// updateBuilding divides the player's height by this value to find the current level.
    /// </summary>
    public static float GRID_Y = 2.0f;

    public GameObject prefab_floor;
    public GameObject prefab_stairs;
    public GameObject prefab_wall;

    public GameObject prefab_catcher;
    public GameObject prefab_wall_window;
    public GameObject prefab_wall_balustrade;
    public GameObject prefab_door;

    /// <summary>
    /// The preview instance that follows the cursor. tempObjectPfb is the prefab it was cloned
    /// from, and that prefab is what gets spawned on a click.
    /// </summary>
    public GameObject tempObject;
    public GameObject tempObjectPfb;
    /// <summary>
    /// Every placed piece. All slot queries scan this list linearly, so each check costs O(n) in
    /// placed pieces.
    /// </summary>
    public List<Buildable> build = new List<Buildable>();
    /// <summary>
    /// Ordered prefab list filled in Init. Its order sets the Q cycling order and the index used by
    /// setupBuildable, and index 0 is the floor.
    /// </summary>
    private List<GameObject> buildables = new List<GameObject>();

    /// <summary>
    /// Horizontal planes moved to the current level and the one above. The cursor ray hits them to
    /// turn a screen point into a grid cell.
    /// </summary>
    public GameObject placingPlane;
    public GameObject placingPlaneTop;

    /// <summary>
    /// Bounds of the placed x and z cells. spawnOnGrid only widens them, and nothing here narrows
    /// them again on removal or deleteAllBuildings.
    /// </summary>
    public int maxX;
    public int minX;
    public int maxZ;
    public int minZ;

    /// <summary>
    /// Minimum delay between two successful builds. updateBuilding sets cooldownLeft to this value
    /// and Update counts it down with Time.deltaTime.
    /// </summary>
    private const float build_cooldown = 0.5f;///seconds
    private float cooldownLeft = 0;

    public void onBuildableDestroyed(Buildable b)
    {
        // List.Remove drops only the first matching entry and does nothing if the piece is not
        // listed.
        build.Remove(b);
    }

    public void createStartRaft()
    {

        // A 2x2 floor patch at level 0 covering cells x 0..1 and z 0..1. Cells already holding a
        // floor are skipped by spawnOnGrid.
        spawnOnGrid(prefab_floor, 0, 0, 0, 0);
        spawnOnGrid(prefab_floor, 1, 0, 0, 0);
        spawnOnGrid(prefab_floor, 1, 0, 1, 0);
        spawnOnGrid(prefab_floor, 0, 0, 1, 0);

    }

    public int countBuildablesForType(BuildableType t)
    {
        int count = 0;

        for (int b = 0; b < build.Count; b++)
        {
            Buildable bb = build[b];
            if (bb.type == t)
            {
                count++;
            }
        }

        return count;
    }

    public Buildable findBuildableDefForType(BuildableType t)
    {
        for (int r = 0; r < buildables.Count; r++)
        {
            Buildable bb = buildables[r].GetComponent<Buildable>();
            if (bb.type == t)
            {
                return bb;
            }
        }

        return null;
    }

    public Buildable getFirstBuildable(BuildableType t)
    {
        for (int b = 0; b < build.Count; b++)
        {
            Buildable bb = build[b];
            if (bb.type == t)
            {
                return bb;
            }
        }
        return null;
    }

    /// <summary>
    /// Nearest placed piece of type t whose gridY equals lvl, measured by straight-line distance
    /// between world positions. Returns null when no piece matches, because result stays null while
    /// dist stays at float.MaxValue.
    /// </summary>
    public Buildable getNearestBuildableOnLevel(Vector3 p, BuildableType t, int lvl)
    {
        if (build.Count == 0)
        {
            return null;
        }

        float dist = float.MaxValue;
        Buildable result = null;

        for (int b = 0; b < build.Count; b++)
        {
            Buildable bb = build[b];
            // Pieces on other levels are skipped before the type test. A stair piece therefore
            // counts only on its base level, even though it reaches one level up.
            if (bb.gridY != lvl)
            {
                continue;
            }

            if (bb.type == t)
            {
                float d = Vector3.Distance(bb.transform.position, p);
                if (d < dist)
                {
                    dist = d;
                    result = bb;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Same search as getNearestBuildableOnLevel without the level filter. On equal distances the
    /// earlier list entry wins, because the comparison is a strict less-than.
    /// </summary>
    public Buildable getNearestBuildable(Vector3 p, BuildableType t)
    {
        if (build.Count == 0)
        {
            return null;
        }

        float dist = float.MaxValue;
        Buildable result = null;

        for (int b = 0; b < build.Count; b++)
        {
            Buildable bb = build[b];
            if (bb.type == t)
            {
                float d = Vector3.Distance(bb.transform.position, p);
                if (d < dist)
                {
                    dist = d;
                    result = bb;
                }
            }
        }

        return result;
    }

    public override void Init()
    {
        // Other systems reach this instance through the static field.
        Singleton = this;
        IsLoaded = true;

        // Lays an 18 by 2 floor strip covering x 0..17 and z 0..1 at level 0. This works before
        // buildables is filled, because the GameObject overload of spawnOnGrid does not use that
        // list.
        for (int i = 0; i < 18; i++)
        {
            spawnOnGrid(prefab_floor, i, 0, 0, 0);
            spawnOnGrid(prefab_floor, i, 0, 1, 0);
        }

        // Populated after the starting floor. Until these lines run, findBuildableForType returns
        // null and the type-based spawnOnGrid creates nothing.
        buildables.Add(prefab_floor);
        buildables.Add(prefab_stairs);
        buildables.Add(prefab_wall);
        buildables.Add(prefab_wall_window);
        buildables.Add(prefab_wall_balustrade);
        buildables.Add(prefab_catcher);
        buildables.Add(prefab_door);
        // Creates the initial preview for index 0, the floor.
        setupBuildable(0);
    }

    /// <summary>
    /// Returns the first prefab in buildables whose Buildable type is t, or null. Every entry is
    /// expected to carry a Buildable component, because GetComponent's result is dereferenced
    /// directly.
    /// </summary>
    public GameObject findBuildableForType(BuildableType t)
    {
        for (int r = 0; r < buildables.Count; r++)
        {
            GameObject go = buildables[r];
            Buildable bb = go.GetComponent<Buildable>();
            if (bb.type == t)
            {
                return go;
            }
        }
        return null;
    }

    public void deleteAllBuildings()
    {
        for (int i = 0; i < build.Count; i++)
        {
            Buildable bb = build[i];
            // Only pieces in the build list are destroyed. The preview object is never added to
            // that list, so it survives.
            GameObject.Destroy(bb.gameObject);
        }
        build.Clear();
    }

    /// <summary>
    /// Rebuilds the preview for buildables[bi] and remembers the index for Q cycling. bi must be a
    /// valid index into the list.
    /// </summary>
    public void setupBuildable(int bi)
    {
        setupPlacingObject(buildables[bi]);
        curBi = bi;
    }

    /// <summary>
    /// A cell counts as walkable ground if it holds a floor tile or is the landing cell one level
    /// up at the far end of a stair piece.
    /// </summary>
    public bool isTileOrStairsTopAt(int x, int y, int z)
    {
        if (isTileAtSlot(x, y, z))
        {
            return true;
        }

        if (isAtStairsTop(x, y, z))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Walls, doors and windowed walls count as walls here, while balustrades do not.
    /// </summary>
    public bool isWallAtSlot(int x, int y, int z)
    {
        for (int i = 0; i < build.Count; i++)
        {
            Buildable bb = build[i];
            if (bb.type != BuildableType.Wall && bb.type != BuildableType.Door && bb.type != BuildableType.WallWithWindow)
            {
                continue;
            }
            if (bb.gridX == x && bb.gridY == y && bb.gridZ == z)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Like the overload above, but only a wall whose rotIndex equals ri counts. Up to four walls
    /// can share one cell, one per rotation.
    /// </summary>
    public bool isWallAtSlot(int x, int y, int z, int ri)
    {
        for (int i = 0; i < build.Count; i++)
        {
            Buildable bb = build[i];
            if (bb.type != BuildableType.Wall && bb.type != BuildableType.Door && bb.type != BuildableType.WallWithWindow)
            {
                continue;
            }
            if (bb.gridX == x && bb.gridY == y && bb.gridZ == z)
            {
                if (ri == bb.rotIndex)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public bool isTileAtSlot(int x, int y, int z)
    {
        for (int i = 0; i < build.Count; i++)
        {
            Buildable bb = build[i];
            if (bb.type != BuildableType.Floor)
            {
                continue;
            }
            if (bb.gridX == x && bb.gridY == y && bb.gridZ == z)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Level 0 has nothing below it, so it can never stand on a wall.
    /// </summary>
    public bool isWallUnder(int x, int y, int z)
    {
        if (y == 0)
        {
            return false;
        }
        return isWallAtSlot(x, y - 1, z);
    }

    /// <summary>
    /// Any piece of any type in the exact cell makes it occupied. Stair footprints beyond the
    /// stair's own cell are not considered.
    /// </summary>
    public bool isSlotFree(int x, int y, int z)
    {
        for (int i = 0; i < build.Count; i++)
        {
            Buildable b = build[i];
            if (b.gridX == x && b.gridY == y && b.gridZ == z)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Walls, doors and windowed walls do not occupy a cell here, but balustrades still do.
    /// </summary>
    public bool isSlotFree_ignoreWalls(int x, int y, int z)
    {
        for (int i = 0; i < build.Count; i++)
        {
            Buildable b = build[i];
            if (b.type == BuildableType.Wall || b.type == BuildableType.Door || b.type == BuildableType.WallWithWindow)
            {
                continue;
            }

            if (b.gridX == x && b.gridY == y && b.gridZ == z)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Removes entries whose component or GameObject compares equal to null under Unity's
    /// overloaded equality, which is how destroyed objects appear. RemoveAt(i--) steps the index
    /// back so the element that shifts into slot i is still checked.
    /// </summary>
    public void checkForFriedBuildables()
    {
        for (int i = 0; i < build.Count; i++)
        {
            ///if gameobject is null the destructor for the buildable is not triggered
            Buildable b = build[i];
            if (b == null || b.gameObject == null)
            {
                if (b != null)
                {
                    GameObject.Destroy(b);
                }
                build.RemoveAt(i--);
            }
        }
    }

    /// <summary>
    /// Returns false if a non-wall piece sits in the exact cell or if a stair piece's volume covers
    /// it. Dead entries are pruned during the same scan.
    /// </summary>
    public bool canBuildOnSlot(int x, int y, int z)
    {
        for (int i = 0; i < build.Count; i++)
        {
            Buildable b = build[i];
            ///if gameobject is null the destructor for the buildable is not triggered
            if (b == null || b.gameObject == null)
            {
                if (b != null)
                {
                    GameObject.Destroy(b);
                }
                build.RemoveAt(i--);
                continue;
            }

            // Walls, doors, windows and balustrades never block a cell for this check.
            if (b.type == BuildableType.Wall || b.type == BuildableType.Door || b.type == BuildableType.WallWithWindow || b.type == BuildableType.WallBalustrade)
            {
                continue;
            }
            if (b.gridX == x && b.gridY == y && b.gridZ == z)
            {
                return false;
            }

            // A stair piece covers three cells along its direction on both its own level and the
            // level above, plus one cell beyond its base cell on the upper level. For example, a
            // rotIndex 0 stair at (5, 0, 5) blocks z 3..5 at x 5 for y 0 and 1, and also blocks
            // (5, 1, 6).
            if (b.type == BuildableType.Stairs)
            {
                if (b.rotIndex == 0)
                {
                    for (int ty = 0; ty < 2; ty++)
                    {
                        for (int tz = b.gridZ - 2; tz <= b.gridZ; tz++)
                        {
                            if (b.gridX == x && tz == z && y == b.gridY + ty)
                            {
                                return false;
                            }
                        }
                    }
                    if (b.gridX == x && b.gridZ + 1 == z && b.gridY + 1 == y)
                    {
                        return false;
                    }
                }

                if (b.rotIndex == 1)
                {
                    for (int tx = 0; tx < 2; tx++)
                    {
                        for (int tx2 = b.gridX - 2; tx2 <= b.gridX; tx2++)
                        {
                            if (tx2 == x && b.gridZ == z && y == b.gridY + tx)
                            {
                                return false;
                            }
                        }

                    }
                    if (b.gridX + 1 == x && b.gridZ == z && b.gridY + 1 == y)
                    {
                        return false;
                    }
                }

                if (b.rotIndex == 2)
                {
                    for (int ty = 0; ty < 2; ty++)
                    {
                        for (int tz = b.gridZ; tz <= b.gridZ + 2; tz++)
                        {
                            if (b.gridX == x && tz == z && y == b.gridY + ty)
                            {
                                return false;
                            }
                        }
                    }
                    if (b.gridX == x && b.gridZ - 1 == z && b.gridY + 1 == y)
                    {
                        return false;
                    }
                }

                if (b.rotIndex == 3)
                {
                    for (int tx = 0; tx < 2; tx++)///stair dir
                    {
                        for (int tx2 = b.gridX; tx2 <= b.gridX + 2; tx2++)///ground level
                        {
                            if (tx2 == x && b.gridZ == z && y == b.gridY + tx)
                            {
                                return false;
                            }
                        }

                    }
                    if (b.gridX - 1 == x && b.gridZ == z && b.gridY + 1 == y)///top step in front
                    {
                        return false;
                    }
                }
            }

        }
        return true;
    }

    /// <summary>
    /// Returns true when nothing was created, which happens when there is no prefab for the type or
    /// the cell is already taken. It returns false after a successful spawn. Callers treat true as
    /// a reason to stop.
    /// </summary>
    public bool spawnOnGrid(BuildableType typeCode, int gridX, int gridY, int gridZ, int rotIndex)
    {
        GameObject go = findBuildableForType(typeCode);
        if (go == null)
        {
            return true;
        }
        return spawnOnGrid(go, gridX, gridY, gridZ, rotIndex);
    }

    public bool spawnOnGrid(GameObject go, int x, int y, int z, int rotIndex)
    {
        Buildable b = go.GetComponent<Buildable>();

        // An identical piece (same type, cell and rotation) already present means no spawn.
        if (isBuildableOfTypeAt(b.type, x, y, z, rotIndex))
        {
            return true;
        }

        // Floors and catchers exclude each other and themselves in a cell regardless of rotation,
        // so a floor can't be placed over a catcher and vice versa.
        if (b.type == BuildableType.Floor || b.type == BuildableType.Floor_Catcher)
        {
            if (isBuildableOfTypeAt_anyrot(BuildableType.Floor, x, y, z))
            {
                return true;
            }

            if (isBuildableOfTypeAt_anyrot(BuildableType.Floor_Catcher, x, y, z))
            {
                return true;
            }
        }

        GameObject gg = GameObject.Instantiate(go) as GameObject;
        gg.transform.position = new Vector3(x * GRIDSIZE, y * GRID_Y, z * GRIDSIZE);
        // The collider is turned back on because the preview that shares this prefab runs with its
        // collider disabled.
        gg.GetComponent<Collider>().enabled = true;
        Buildable ggb = gg.GetComponent<Buildable>();
        ggb.gridX = x;
        ggb.gridY = y;
        ggb.gridZ = z;
        ggb.rotIndex = rotIndex;
        Vector3 rot = ggb.transform.rotation.eulerAngles;
        // Each rotation step is a quarter turn around y. For example, rotIndex 3 sets the y angle
        // to 270 degrees and keeps the x and z angles of the prefab.
        rot.y = rotIndex * 90;
        ggb.transform.rotation = Quaternion.Euler(rot);
        build.Add(ggb);

        if (x < minX) minX = x;
        if (x > maxX) maxX = x;

        if (z < minZ) minZ = z;
        if (z > maxZ) maxZ = z;

        return false;
    }

    /// <summary>
    /// Index into buildables of the type currently previewed. It wraps in both directions, so going
    /// back from 0 lands on the last entry.
    /// </summary>
    private int curBi = 0;
    public void selectedPrevBuildable()
    {
        curBi--;
        if (curBi < 0)
        {
            curBi = buildables.Count - 1;
        }

        setupBuildable(curBi);
    }

    public void selectedNextBuildable()
    {
        curBi++;
        if (curBi >= buildables.Count)
        {
            curBi = 0;
        }

        setupBuildable(curBi);
    }

    /// <summary>
    /// The next rotation is based on the currently chosen one, because canPlace may already have
    /// turned it. The result is stored as both preferred and chosen, so it becomes the starting
    /// rotation the next time the cursor enters a new cell.
    /// </summary>
    public void selectedNextRotation()
    {
        preferredRotIndex = chosenRotIndex;
        preferredRotIndex++;
        if (preferredRotIndex >= 4)
        {
            preferredRotIndex = 0;
        }
        chosenRotIndex = preferredRotIndex;

        setupBuildable(curBi);
    }

    public Material convertMaterialToSelected(Material m)
    {
        // A new Material copy lets the preview be tinted without changing the prefab's shared
        // material assets.
        Material newMaterial = new Material(m);
        newMaterial.name = "SELECTED" + newMaterial.name;
        return newMaterial;
    }

    /// <summary>
    /// Replaces every material on the renderer with its own copy. This must run before
    /// setMaterialColors, which writes colours directly into the shared materials.
    /// </summary>
    public void convertMaterialsToSelected(MeshRenderer mr)
    {
        Material[] materials = mr.sharedMaterials;
        for (int i = 0; i < materials.Length; i++)
        {
            materials[i] = convertMaterialToSelected(materials[i]);
        }
        mr.sharedMaterials = materials;
        mr.sharedMaterial = convertMaterialToSelected(mr.sharedMaterial);
    }

    /// <summary>
    /// Writes the colour into the renderer's shared materials. On an object already passed through
    /// convertMaterialsToSelected, these are its private copies. The object must have a
    /// MeshRenderer on its root.
    /// </summary>
    public void setMaterialColors(GameObject go, Color c)
    {
        MeshRenderer mr = go.GetComponent<MeshRenderer>();
        for (int i = 0; i < mr.sharedMaterials.Length; i++)
        {
            mr.sharedMaterials[i].color = c;
        }
        mr.sharedMaterial.color = c;
    }

    /// <summary>
    /// Replaces any previous preview. The new one starts inactive and is parked far from the grid
    /// until updateBuilding finds a valid cell and activates it.
    /// </summary>
    public void setupPlacingObject(GameObject go)
    {
        if (tempObject != null)
        {
            GameObject.Destroy(tempObject);
        }

        tempObjectPfb = go;
        tempObject = GameObject.Instantiate(go) as GameObject;
        tempObject.active = false;
        // With its collider disabled, the preview takes no part in physics and can't be hit by the
        // cursor ray.
        tempObject.GetComponent<Collider>().enabled = false;
        ///prepeare for coloration
        MeshRenderer mr = tempObject.GetComponent<MeshRenderer>();
        convertMaterialsToSelected(mr);
        updateRotIndex();
        tempObject.transform.position = new Vector3(9999, -9999, 99999);
        updatePlacingObjectColor();

        Buildable bb = tempObject.GetComponent<Buildable>();
        if (bb != null && bb.type == BuildableType.Floor_Catcher)
        {
            // The catcher preview hides its first child object.
            tempObject.transform.GetChild(0).gameObject.active = false;
        }
    }

    /// <summary>
    /// Maps a placed object to its source prefab by checking components in a fixed order, and the
    /// first component found decides the result. Buildables map through their type. The other
    /// object kinds map to prefabs held by PlayerSystem. Returns null when none match.
    /// </summary>
    public GameObject findPrefabFor(GameObject go)
    {
        Buildable b = go.GetComponent<Buildable>();
        if (b != null)
        {
            Buildable bb = findBuildableDefForType(b.type);
            return bb.gameObject;
        }

        SeedBox sb = go.GetComponent<SeedBox>();
        if (sb != null)
        {
            return PlayerSystem.Singleton.pfb_seedBox;
        }

        Cooker cc = go.GetComponent<Cooker>();
        if (cc != null)
        {
            return PlayerSystem.Singleton.pfb_cooker;
        }

        WaterPurifier wp = go.GetComponent<WaterPurifier>();
        if (wp != null)
        {
            return PlayerSystem.Singleton.pfb_waterPurifier;
        }

        PalmBox pb = go.GetComponent<PalmBox>();
        if (pb != null)
        {
            return PlayerSystem.Singleton.pfb_palmBox;
        }

        ChairScript cs = go.GetComponent<ChairScript>();
        if (cs != null)
        {
            return PlayerSystem.Singleton.pfb_chair;
        }

        TableScript st = go.GetComponent<TableScript>();
        if (st != null)
        {
            return PlayerSystem.Singleton.pfb_table;
        }

        SimpleBenchScript ss = go.GetComponent<SimpleBenchScript>();
        if (ss != null)
        {
            return PlayerSystem.Singleton.pfb_bench;
        }

        StandingTorchScript sts = go.GetComponent<StandingTorchScript>();
        if (sts != null)
        {
            return PlayerSystem.Singleton.pfb_standingTorch;
        }

        Chest cc2 = go.GetComponent<Chest>();
        if (cc2 != null)
        {
            return PlayerSystem.Singleton.pfb_chest;
        }

        BedScript bs = go.GetComponent<BedScript>();
        if (bs != null)
        {
            return PlayerSystem.Singleton.pfb_bed;
        }

        return null;
    }

    public MeshRenderer getPrefabMeshRendererForObject(GameObject go)
    {
        GameObject pfb = findPrefabFor(go);
        if (pfb == null)
        {
            return null;
        }
        return pfb.GetComponent<MeshRenderer>();
    }

    /// <summary>
    /// Copies the prefab's materials back onto the object, replacing tinted copies. When the prefab
    /// has no root renderer, children are paired by index, so the object must keep the prefab's
    /// child order and count.
    /// </summary>
    public void restoreObjectColor(GameObject go)
    {
        MeshRenderer mr = getPrefabMeshRendererForObject(go);
        if (mr == null)
        {
            if (mr == null)
            {
                GameObject pfb = findPrefabFor(go);
                if (pfb == null)
                {
                    Debug.Log("restoreObjectColor: no prefab found for " + go.name);
                    return;
                }
                bool anyChildren = false;
                for (int i = 0; i < go.transform.GetChildCount(); i++)
                {
                    GameObject childGO = go.transform.GetChild(i).gameObject;
                    // The child at the same index in the prefab is assumed to correspond to this
                    // child.
                    GameObject childGO_Prefab = pfb.transform.GetChild(i).gameObject;
                    MeshRenderer mr_child = childGO.GetComponent<MeshRenderer>();
                    if (mr_child == null)
                    {
                        continue;
                    }
                    MeshRenderer mr_child_prefab = childGO_Prefab.GetComponent<MeshRenderer>();
                    if (mr_child_prefab == null)
                    {
                        continue;
                    }
                    anyChildren = true;
                    mr_child.material = mr_child_prefab.sharedMaterial;
                    mr_child.materials = mr_child_prefab.sharedMaterials;
                }
                if (anyChildren)
                    return;
            }
            return;
        }
        MeshRenderer goMR = go.GetComponent<MeshRenderer>();
        goMR.material = mr.sharedMaterial;
        goMR.materials = mr.sharedMaterials;
    }

    /// <summary>
    /// Tints an object that findPrefabFor recognises and does nothing for other objects. If the
    /// root has no MeshRenderer, each child that has one is copied and tinted instead.
    /// </summary>
    public void setObjectColor(GameObject go, Color c)
    {
        if (go == null) return;
        GameObject pfb = findPrefabFor(go);
        if (pfb == null)
        {
            return;
        }

        MeshRenderer mr = go.GetComponent<MeshRenderer>();
        if (mr == null)
        {
            if (mr == null)
            {
                bool gotAny = false;
                for (int i = 0; i < go.transform.GetChildCount(); i++)
                {
                    GameObject childGO = go.transform.GetChild(i).gameObject;
                    MeshRenderer mr_child = childGO.GetComponent<MeshRenderer>();
                    if (mr_child == null)
                    {
                        continue;
                    }

                    gotAny = true;
                    convertMaterialsToSelected(mr_child);
                    setMaterialColors(childGO, c);
                }
                if (gotAny) return;
            }
            return;
        }
        convertMaterialsToSelected(mr);
        setMaterialColors(go, c);
    }

    /// <summary>
    /// Green means InventorySystem.canBuy accepts the current piece and red means it does not. The
    /// colour reflects cost only, not whether the cell is valid.
    /// </summary>
    public void updatePlacingObjectColor()
    {
        if (tempObject == null)
        {
            return;
        }

        Buildable b = tempObject.GetComponent<Buildable>();
        bool canBuildIt = InventorySystem.Singleton.canBuy(b);
        setMaterialColors(tempObject, canBuildIt ? Color.green : Color.red);
    }

    /// <summary>
    /// Catchers are always forced to rotation 0. Any other piece keeps its chosen rotation, which
    /// is applied to the preview as chosenRotIndex*90 degrees about y.
    /// </summary>
    public void updateRotIndex()
    {
        {
            Buildable b = tempObject.GetComponent<Buildable>();
            if (b != null && b.type == BuildableType.Floor_Catcher)
            {
                chosenRotIndex = 0;
                preferredRotIndex = 0;
            }
        }
        Vector3 rot = tempObject.transform.rotation.eulerAngles;
        rot.y = chosenRotIndex * 90;
        tempObject.transform.rotation = Quaternion.Euler(rot);
    }

    /// <summary>
    /// Finds the upper landing cell of a stair piece, which sits one level up and three cells along
    /// the stair's direction. For example, a rotIndex 2 stair at (4, 0, 4) lands at (4, 1, 7).
    /// Passing rotFilter limits the match to one stair rotation, and -1 accepts all rotations.
    /// </summary>
    public bool isAtStairsTop(int x, int y, int z, int rotFilter = -1)
    {
        for (int i = 0; i < build.Count; i++)
        {
            Buildable b = build[i];
            if (b.type == BuildableType.Stairs)
            {
                if (rotFilter != -1 && b.rotIndex != rotFilter)
                {
                    continue;
                }
                ///stairs zzz
                ///  1stairs
                /// groundGroundGround
                if (b.rotIndex == 0 && b.gridX == x && b.gridZ - 3 == z && y == b.gridY + 1)///topstep
                {
                    return true;
                }
                if (b.rotIndex == 1 && b.gridX - 3 == x && b.gridZ == z && y == b.gridY + 1)///topstep
                {
                    return true;
                }

                ///stairs
                /// 1zzz
                /// groundGroundGround
                if (b.rotIndex == 2 && b.gridX == x && b.gridZ + 3 == z && y == b.gridY + 1)///topstep
                {
                    return true;
                }
                if (b.rotIndex == 3 && b.gridX + 3 == x && b.gridZ == z && y == b.gridY + 1)///topstep
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Removes only the first entry equal to b. The GameObject is left alone.
    /// </summary>
    public void removeBuildable(Buildable b)
    {
        for (int i = 0; i < build.Count; i++)
        {
            if (build[i] == b)
            {
                build.RemoveAt(i);
                return;
            }
        }
    }



    /// <summary>
    /// Decides whether the preview's type may go in the given cell. For walls and stairs it may
    /// turn chosenRotIndex through up to four rotations, updating the preview each step, and leaves
    /// the first rotation that fits. If none fits, the four increments bring chosenRotIndex back to
    /// where it started.
    /// </summary>
    private bool canPlace(int x, int gy, int z)
    {
        Buildable b = tempObject.GetComponent<Buildable>();

        // Catchers are allowed only on level 0.
        if (gy != 0 && b.type == BuildableType.Floor_Catcher)
        {
            return false;
        }

        if (b.type == BuildableType.Wall || b.type == BuildableType.WallBalustrade || b.type == BuildableType.Door || b.type == BuildableType.WallWithWindow)
        {
            bool walled = false;
            // On a floor tile, a wall fits at a rotation where no wall or balustrade of that
            // rotation already stands. A rotation already holding the same type is skipped.
            if (isTileAtSlot(x, gy, z))
            {
                for (int rot = 0; rot < 4; rot++)
                {
                    if (isBuildableOfTypeAt(b.type, x, gy, z, chosenRotIndex))
                    {
                    }
                    else if (!isWallAtSlot(x, gy, z, chosenRotIndex) && !isBuildableOfTypeAt(BuildableType.WallBalustrade, x, gy, z, chosenRotIndex))
                    {
                        walled = true;
                        break;
                    }

                    chosenRotIndex++;
                    chosenRotIndex %= 4;
                    updateRotIndex();
                }
            }
            else
            {
                // Without a tile, a wall can only stack on a wall of the same rotation on the
                // level below. At level 0 this looks at gy - 1 = -1, where nothing is ever placed.
                for (int rot2 = 0; rot2 < 4; rot2++)
                {
                    if (isBuildableOfTypeAt(b.type, x, gy, z, chosenRotIndex))
                    {
                    }
                    else if (isWallAtSlot(x, gy - 1, z, chosenRotIndex) && !isWallAtSlot(x, gy, z, chosenRotIndex) && !isBuildableOfTypeAt(BuildableType.WallBalustrade, x, gy, z, chosenRotIndex))
                    {
                        walled = true;
                        break;
                    }

                    chosenRotIndex++;
                    chosenRotIndex %= 4;
                    updateRotIndex();
                }
            }
            if (!walled)
            {
                return false;
            }
        }
        else if (b.type == BuildableType.Stairs)
        {
            // A stair piece needs three floor tiles on its own level in a row along its direction,
            // ending at its own cell. For example, rotIndex 1 at (6, 0, 2) needs tiles at x 4, 5
            // and 6 with z 2.
            bool placed = false;
            for (int i = 0; i < 4; i++)
            {
                if (isBuildableOfTypeAt(b.type, x, gy, z, chosenRotIndex))
                {
                }
                else
                {
                    bool got = true;
                    if (chosenRotIndex == 0)///forward
                    {
                        for (int pz = z - 2; pz <= z; pz++)
                        {
                            if (!isTileAtSlot(x, gy, pz))
                            {
                                got = false;
                                break;
                            }
                        }
                    }
                    if (chosenRotIndex == 1)///left
                    {
                        for (int px = x - 2; px <= x; px++)
                        {
                            if (!isTileAtSlot(px, gy, z))
                            {
                                got = false;
                                break;
                            }
                        }
                    }
                    if (chosenRotIndex == 2)///backward
                    {
                        for (int pz = z; pz <= z + 2; pz++)
                        {
                            if (!isTileAtSlot(x, gy, pz))
                            {
                                got = false;
                                break;
                            }
                        }
                    }
                    if (chosenRotIndex == 3)///right
                    {
                        for (int px = x; px <= x + 2; px++)
                        {
                            if (!isTileAtSlot(px, gy, z))
                            {
                                got = false;
                                break;
                            }
                        }
                    }
                    if (got)
                    {
                        placed = true;
                        break;
                    }
                }

                chosenRotIndex++;
                chosenRotIndex %= 4;
                updateRotIndex();
            }
            if (!placed)
            {
                return false;
            }
        }
        else if (b.type == BuildableType.Floor)
        {
            // A floor needs a cell that no stair volume or non-wall piece blocks.
            if (!canBuildOnSlot(x, gy, z))
            {
                return false;
            }

            // It is rejected only if it is unsupported, meaning it has no wall below, no non-wall
            // piece in any of the four neighbouring cells, and is not a stair landing. A lone
            // floor with nothing around it is never allowed.
            if (!isWallUnder(x, gy, z) 
                && isSlotFree_ignoreWalls(x + 1, gy, z)
                && isSlotFree_ignoreWalls(x - 1, gy, z)
                && isSlotFree_ignoreWalls(x, gy, z + 1)
                && isSlotFree_ignoreWalls(x, gy, z - 1)
                && !isAtStairsTop(x, gy, z)
                )
            {
                return false;
            }
        }
        else
        {
            // Other types follow the floor's rules, except that any neighbouring piece, walls
            // included, gives support. A wall below does not count.
            if (!canBuildOnSlot(x, gy, z))
            {
                return false;
            }

            if (isSlotFree(x + 1, gy, z)
                    && isSlotFree(x - 1, gy, z)
                    && isSlotFree(x, gy, z + 1)
                    && isSlotFree(x, gy, z - 1)
                    && !isAtStairsTop(x, gy, z)
                    )
            {
                return false;
            }
        }

        return true;
    }

    public Buildable getActiveBuildable()
    {
        if (tempObject == null)
        {
            return null;
        }
        Buildable b = tempObject.GetComponent<Buildable>();
        return b;
    }

    /// <summary>
    /// On a click it tries to build at the last valid cell. Without a click it handles Q and R,
    /// moves the preview to the cell under the screen centre, and activates it only if canPlace
    /// succeeds there.
    /// </summary>
    private void updateBuilding()
    {
        Buildable b = tempObject.GetComponent<Buildable>();

        if (UIGamePlayMain.bUseDownThisFrame)
        {
            // Clicks during the cooldown are silently ignored.
            if (cooldownLeft > 0)
            {
                return;
            }
            // An inactive preview means no valid cell has been found since the last build, so
            // nothing is placed.
            if (!tempObject.active)
            {
                UIGamePlayMain.Singleton.API_ShowNotification("You can't build it here, please look around for better position. ");
                return;
            }

            bool got = InventorySystem.Singleton.canBuy(b);
            if (got)
            {
                // If spawnOnGrid returns true, nothing was created, so no funds are taken and no
                // cooldown starts.
                if (spawnOnGrid(tempObjectPfb, lX, lY, lZ, chosenRotIndex))
                {
                    return;
                }
                cooldownLeft = build_cooldown;
                InventorySystem.Singleton.takeFunds(b);
                ScoreSystem.ReportFinishedAchievment(GameAchievment.UseHammerFirstTime);

                updatePlacingObjectColor();
                UIGamePlayMain.Singleton.ShowAd("video", null, true);
                // Hiding the preview forces updateBuilding to validate a cell again before the
                // next build.
                tempObject.active = false;
            }
            else
            {
                string need = InventorySystem.Singleton.formatNeedString(b);
                UIGamePlayMain.Singleton.API_ShowNotification("You do not have enough resources. "+ need);
            }
        }
        else
        {
            // Q and R return at once, so the cell update waits until the next frame, after the new
            // preview or rotation is in place.
            if (Input.GetKeyDown(KeyCode.Q))
            {
                selectedNextBuildable();
                return;
            }
            if (Input.GetKeyDown(KeyCode.R))
            {
                selectedNextRotation();
                return;
            }
            b = tempObject.GetComponent<Buildable>();
            if (b.type == BuildableType.Floor_Catcher)
            {
                chosenRotIndex = 0;
                preferredRotIndex = 0;
            }
            float ya = PlayerMovement.Singleton.transform.position.y;

            // Adding 0.5 before flooring keeps the level stable when the player stands slightly
            // below a floor surface. For example, y 3.7 gives (3.7 + 0.5) / 2.0 = 2.1, which
            // floors to level 2, and the plane moves to y 4.0.
            int gy = (int)Mathf.Floor((ya + 0.5f) / GRID_Y);
            placingPlane.transform.position = new Vector3(placingPlane.transform.position.x, (gy) * GRID_Y, placingPlane.transform.position.z);
            placingPlaneTop.transform.position = new Vector3(placingPlane.transform.position.x, (gy + 1) * GRID_Y, placingPlaneTop.transform.position.z);

            Ray ray = Camera.main.ScreenPointToRay(new Vector3(Screen.width / 2, Screen.height / 2));
            RaycastHit cursorHit;
            // The ray is limited to 100 units and to layer 8 only. The result is read through
            // cursorHit below, whether or not the call reports a hit.
            if (Physics.Raycast(ray, out cursorHit, 100, 1 << 8))
            {

            }

            if (cursorHit.collider == null)
            {
                return;
            }

            // A hit on the upper plane means the cursor points one level above the player's level.
            if (cursorHit.collider.gameObject == placingPlaneTop)
            {
                gy++;
            }

            // World x and z are rounded to the nearest whole number, which matches cell indices
            // while GRIDSIZE is 1.0. For example, a hit at x 3.6 gives cell 3... no, cell 4, since
            // RoundToInt rounds 3.6 up.
            int gx = Mathf.RoundToInt(cursorHit.point.x);
            int gz = Mathf.RoundToInt(cursorHit.point.z);

            // On entering a new cell, the preferred rotation is tried first. If it does not fit,
            // the rotation held before the move is restored and becomes the preferred one, so the
            // player's last rotation is kept instead of a rotation canPlace picked while
            // searching.
            if (gx != pX || gy != pY || gz != pZ)///new slot
            {
                int saveR = chosenRotIndex;
                chosenRotIndex = preferredRotIndex;
                updateRotIndex();

                if (!canPlace(gx, gy, gz))
                {
                    chosenRotIndex = saveR;
                    preferredRotIndex = saveR;
                    updateRotIndex();
                }
            }

            // The second check lets canPlace settle on a rotation that fits. On failure the
            // preview stays at its previous position and state.
            if (!canPlace(gx, gy, gz))
            {
                return;
            }

            tempObject.transform.position = new Vector3(gx, gy * GRID_Y, gz);
            tempObject.active = true;

            // lX, lY and lZ are the cell a click will build at. pX, pY and pZ hold the same cell
            // and are used only to notice when the cursor moves to a new one.
            lX = gx;
            lY = gy;
            lZ = gz;
            pX = lX;
            pY = lY;
            pZ = lZ;
        }
    }

    public bool isBuilding()
    {
        if (tempObject == null)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Matches type and cell while ignoring rotation, unlike isBuildableOfTypeAt.
    /// </summary>
    public bool isBuildableOfTypeAt_anyrot(BuildableType type, int x, int y, int z)
    {
        for (int b = 0; b < build.Count; b++)
        {
            Buildable bb = build[b];
            if (bb.type != type) continue;
            if (bb.gridX != x) continue;
            if (bb.gridY != y) continue;
            if (bb.gridZ != z) continue;

            return true;
        }
        return false;
    }

    public bool isBuildableOfTypeAt(BuildableType type, int x, int y, int z, int rotIndex)
    {
        for (int b = 0; b < build.Count; b++)
        {
            Buildable bb = build[b];
            if (bb.type != type) continue;
            if (bb.gridX != x) continue;
            if (bb.gridY != y) continue;
            if (bb.gridZ != z) continue;
            if (bb.rotIndex != rotIndex) continue;

            return true;
        }
        return false;
    }

    private int lX;
    private int lY;
    private int lZ;
    /// <summary>
    /// preferredRotIndex is the rotation the player asked for, while chosenRotIndex is the one
    /// actually shown. canPlace may move chosenRotIndex away from the preferred one to fit a cell.
    /// </summary>
    private int preferredRotIndex = 0;
    private int chosenRotIndex = 0;

    private int pX;
    private int pY;
    private int pZ;

    public void Update()
    {
        if (cooldownLeft > 0)
        {
            cooldownLeft -= Time.deltaTime;
        }

        // Entering build mode with no preview recreates it for index 0, so the selection resets to
        // the floor. Leaving build mode destroys the preview.
        if (PlayerSystem.Singleton.isBuildingModeActive())
        {
            if (tempObject == null)
            {
                setupBuildable(0);
            }
            updateBuilding();
        }
        else
        {
            if (tempObject != null)
            {
                GameObject.Destroy(tempObject);
            }
        }
    }
}
