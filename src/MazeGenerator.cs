/*
 * Builds a rectangular tile maze under parentObj and then fills it with objects. create wipes the
 * previous maze, writes the border walls and an exit cell into mazedata, and lets divide split the
 * interior into rooms joined by door cells. buildit then turns every cell into a prefab. After
 * that, create places the player and gathers eligible floor cells into _blanks, which is used up
 * in order: the key first, then monsters on larger maps, then chests or bottles. The player, key
 * and exit objects are handed to the static fields on Game.
 */
using UnityEngine;
using System.Collections.Generic;

public class MazeGenerator : MonoBehaviour {

	/// <summary>
	/// buildit picks a prefab by tile code: s0 for 0, y0 for 2, x0 for 3, ex and end for 9, y1 for
	/// 12, x1 for 13, and s1 for anything else. Every spawned object is parented to parentObj, so
	/// destroying its children removes the whole maze.
	/// </summary>
	public GameObject s1,x1,y1,s0,x0,y0,ex,end,entrance, key, monster, goblin,chest,bottle,parentObj,player;

	/// <summary>
	/// Indexed [x,y]. Cell (i,j) is placed at world position (i*blockSize, height, j*blockSize).
	/// </summary>
	private int[,] mazedata;

	/// <summary>
	/// With the value 3, cell (2,5) lands at (6, 0, 15).
	/// </summary>
	public float blockSize = 3;

	/// <summary>
	/// Holds whole-number cell coordinates, so Remove with a freshly built Vector2 finds the
	/// matching entry.
	/// </summary>
	private List<Vector2> _blanks = new List<Vector2>();

	void Start () {
        
			
	}

	public void clear(){
		foreach (Transform child in parentObj.transform) {
			// Unity destroys these objects at the end of the frame, not straight away.
			Destroy(child.gameObject);
		}
	}

//Part of the logic to generate maze with random rooms.
	public void create(int xs,int ys){
		foreach (Transform child in parentObj.transform) {
			Destroy(child.gameObject);
		}
		
		// A new array starts with every cell at 0, so the whole interior begins as floor.
		mazedata = new int[xs,ys];
		

		// Tile codes: 0 floor, 2 and 3 doors, 9 exit, 11 corner, 12 wall along Y, 13 wall along X.
		// Values above 10 count as walls in divide. -1 is used later to reserve floor around monsters.
		mazedata[0,0] = 11;
		mazedata[0,ys-1] = 11;
		mazedata[xs-1,0] = 11;
		mazedata[xs-1,ys-1] = 11;

		for(int i=1;i<xs-1;i++){
			mazedata[i,0] = 13;
			mazedata[i,ys-1] = 13;
		}
		for(int j=1;j<ys-1;j++){
			mazedata[0,j] = 12;
			mazedata[xs-1,j] = 12;
		}

		// The integer Random.Range excludes its maximum, so the exit column is 1..xs-2 and never
		// falls on a corner.
		int entryLoc = Random.Range(1,xs-1);
		mazedata[entryLoc,ys-1] = 9;
		// The border codes are all above 10, and divide needs that to place its first wall.
		divide (1,1,xs-2,ys-2,3);

		buildit(xs,ys);
		// Cell (1,1) is the interior corner. The i<4 && j<4 checks below keep items and monsters
		// away from it.
		GameObject p = Instantiate (player, new Vector3 (1 * blockSize, 0.5f, 1 * blockSize), Quaternion.identity) as GameObject;
        p.transform.parent = parentObj.transform;
        Game.player = p;
		_blanks.Clear();
		for (int i=1; i<xs-1; i++) {
			for(int j=1; j<ys-1; j++){
				bool placeBlank = true;
				if(j<4 && i<4){placeBlank = false;}//	Prevent objects at very start. 
				// Because j stops at ys-2, only the row below the exit is affected. For example,
				// with ys=10 and entryLoc=4, cells (3..5, 8) are skipped.
				if(j>ys-3 && i>entryLoc-2 && i<entryLoc+2 ){
					placeBlank = false; //Prevent objects at very end
				}
				if(mazedata[i,j]==0 && placeBlank){
						_blanks.Add(new Vector2(i,j));

				}
			}

		
		}

        Debug.Log("Blanks before key: " + _blanks.Count);

        // This needs at least one blank, because indexing an empty list throws.
        int blankIndex = Random.Range(0, _blanks.Count);
        GameObject put = Instantiate(key, new Vector3(_blanks[blankIndex].x * blockSize, 0.5f, _blanks[blankIndex].y * blockSize), Quaternion.identity) as GameObject;
        put.name = "key";
        put.transform.parent = parentObj.transform;
        Game.key = put;//Assign variable for game to use
        _blanks.RemoveAt(blankIndex);
        Debug.Log("Blanks before monsters: " + _blanks.Count);

        if (xs > 6)//Only spawn monsters and items on bigger maps.
        {
            for (int i = 1; i < xs - 1; i++)
            {
                for (int j = 1; j < ys - 1; j++)
                {
                    bool placeMonster = true;
                    if (j < 4 && i < 4) { placeMonster = false; }//	Prevent objects at very start. 
                    // Reserved cells are set to -1, which is no longer 0. A later cell whose
                    // diagonal was reserved therefore fails this test, and monsters stay spaced
                    // apart. buildit has already run, so -1 has no visual effect.
                    if (mazedata[i, j] == 0 && mazedata[i - 1, j - 1] == 0 && placeMonster)
                    {
                        mazedata[i, j] = -1;
                        mazedata[i - 1, j] = -1;
                        mazedata[i, j - 1] = -1;

                        // If the opposite diagonal is also floor, a three-row block is reserved
                        // and a creature always spawns. Otherwise one spawns with a 50% chance. In
                        // both cases it is a monster about 40% of the time and a goblin otherwise.
                        if (mazedata[i + 1, j + 1] == 0)
                        {
                            mazedata[i - 1, j + 1] = -1;
                            mazedata[i, j + 1] = -1;
                            mazedata[i + 1, j + 1] = -1;

                            if (Random.value > 0.6f)
                            {
                                GameObject monsterfab = Instantiate(monster, new Vector3(i * blockSize, 0, j * blockSize), Quaternion.Euler(0, Random.Range(0f, 360f), 0)) as GameObject;
                                monsterfab.transform.parent = parentObj.transform;
                            }
                            else
                            {
                                GameObject monsterfab = Instantiate(goblin, new Vector3(i * blockSize, 0, j * blockSize), Quaternion.Euler(0, Random.Range(0f, 360f), 0)) as GameObject;
                                monsterfab.transform.parent = parentObj.transform;
                            }
                            _blanks.Remove(new Vector2(i, j));
                        }
                        else if (Random.value > 0.5f)
                        {
                            if (Random.value > 0.6f)
                            {
                                GameObject monsterfab = Instantiate(monster, new Vector3(i * blockSize, 0, j * blockSize), Quaternion.Euler(0, Random.Range(0f, 360f), 0)) as GameObject;
                                monsterfab.transform.parent = parentObj.transform;
                            }
                            else
                            {
                                GameObject monsterfab = Instantiate(goblin, new Vector3(i * blockSize, 0, j * blockSize), Quaternion.Euler(0, Random.Range(0f, 360f), 0)) as GameObject;
                                monsterfab.transform.parent = parentObj.transform;
                            }
                            _blanks.Remove(new Vector2(i, j));
                        }
                    }
                }
            }
        }
        Debug.Log("Blanks after monsters: " + _blanks.Count);
        // Each pass removes at least the chosen cell, so the loop ends once ys or fewer blanks
        // remain. For example, with ys=10 and 25 blanks it stops at 10 or fewer.
        while (_blanks.Count > ys) //Add other items.
        {
            blankIndex = Random.Range(0, _blanks.Count);
            int x = (int)_blanks[blankIndex].x;
            int y = (int)_blanks[blankIndex].y;
            // Doors with code 2 sit in walls that run along y, so they are checked left and right.
            // Code 3 doors are checked above and below. This keeps items out of doorways.
            if (mazedata[x + 1, y] != 2 && mazedata[x - 1, y] != 2 && mazedata[x, y + 1] != 3 && mazedata[x, y - 1] != 3)
            {
                // About 90% of items are chests. When ys<9 every item is a chest.
                if (Random.value > 0.1f || ys < 9)
                {
                    GameObject decorfab = Instantiate(chest, new Vector3(_blanks[blankIndex].x * blockSize, 0, _blanks[blankIndex].y * blockSize), Quaternion.Euler(0, Random.Range(0f, 360f), 0)) as GameObject;
                    decorfab.name = "chest";
                    decorfab.transform.parent = parentObj.transform;
                }
                else {
                    GameObject decorfab = Instantiate(bottle, new Vector3(_blanks[blankIndex].x * blockSize, 0, _blanks[blankIndex].y * blockSize), Quaternion.identity) as GameObject;
                    decorfab.name = "bottle";
                    decorfab.transform.parent = parentObj.transform;
                }
                // Clearing all eight neighbours means no two items end up adjacent.
                _blanks.Remove(new Vector2(x-1, y  ));
                _blanks.Remove(new Vector2(x+1, y  ));
                _blanks.Remove(new Vector2(x-1, y+1));
                _blanks.Remove(new Vector2(x  , y + 1));
                _blanks.Remove(new Vector2(x+1, y + 1));
                _blanks.Remove(new Vector2(x-1, y-1));
                _blanks.Remove(new Vector2(x  , y-1));
                _blanks.Remove(new Vector2(x+1, y-1));
            }
            _blanks.Remove(new Vector2(x, y));
        }
	}

	void buildit(int xs,int ys){
		for (int x=0; x<xs; x++) {
			for(int y=0; y<ys; y++){
				GameObject tile;
				if(mazedata[x,y]==0){
					tile = Instantiate(s0,new Vector3(x*blockSize,0,y*blockSize),Quaternion.identity) as GameObject;
				}
				else if(mazedata[x,y]==2){//Y axis doors
					tile = Instantiate(y0,new Vector3(x*blockSize,0,y*blockSize),Quaternion.identity) as GameObject;
				}
				else if(mazedata[x,y]==3){//X axis doors
					tile = Instantiate(x0,new Vector3(x*blockSize,0,y*blockSize),Quaternion.identity) as GameObject;
				}
				else if(mazedata[x,y]==9){
					tile = Instantiate(ex,new Vector3(x*blockSize,0,y*blockSize),Quaternion.identity) as GameObject;
					tile.transform.parent = parentObj.transform;

                    // end is placed one cell past the grid, beyond the exit. The ex tile was
                    // parented first because tile is reassigned here.
                    tile = Instantiate(end, new Vector3(x * blockSize, 0, (y + 1) * blockSize), Quaternion.identity) as GameObject;
                    Game.exit = tile;
                }
				else if(mazedata[x,y]==12){
					tile = Instantiate(y1,new Vector3(x*blockSize,0,y*blockSize),Quaternion.identity) as GameObject;
				}
				else if(mazedata[x,y]==13){
					tile = Instantiate(x1,new Vector3(x*blockSize,0,y*blockSize),Quaternion.identity) as GameObject;
				}
				else
				{
					tile = Instantiate(s1,new Vector3(x*blockSize,0,y*blockSize),Quaternion.identity) as GameObject;
				}
				tile.transform.parent = parentObj.transform;
			}
		}

	}

	//	xo = x start. yo = y start. xe = x end. ye = y end. re = reattemtps allowed.
	void divide (int xo,int yo,int xe,int ye,int re=3){
		//If w>h split x, else split y.
		int w = xe-xo;
		int h = ye-yo;
		bool split = false;

		//X split
		if (w > h) {
			// The wall column comes from [xo, xe-1]. When w>5 it comes from [xo+1, xe-1], for
			// example 2..7 when w=7.
			int x = Random.Range (xo, xe);
			if(w > 5){x = Random.Range (xo+1, xe);}
			// x==xo drops the x split and tries a y split instead.
			if (x>xo) {
				// A wall is built only if both of its ends meet an existing wall (code >10). A
				// wall that would end on a door or on floor is refused, so no passage gets sealed.
				if (mazedata [x, yo - 1] > 10 && mazedata [x, ye + 1] > 10) {
					mazedata [x, yo - 1] = 11;
					mazedata [x, ye + 1] = 11;
					for (int y=yo; y<=ye; y++) {
						mazedata [x, y] = 12;
					}
					mazedata [x, Random.Range (yo, ye + 1)] = 2;
					// The second door may land on the same cell as the first.
					if(w>9){mazedata [x, Random.Range (yo, ye + 1)] = 2;Debug.Log("2DoorX");}//add second door when room is big.
					// Each half gets a fresh budget of 3 retries.
					divide (xo, yo, x - 1, ye, 3);
					divide (x + 1, yo, xe, ye, 3);
				} else if (re > 0) {
					// When re reaches 0 the region is left as a single room. A failed wall check
					// here never falls through to a y split.
					divide (xo, yo, xe, ye, re - 1);
				}
			} else {
				split = true;
			}
		} else {
			split = true;
		}

		//Y split
		if (split) {
			// When h is 0, Random.Range(yo,yo) returns yo and the y>yo test stops the recursion.
			int y = Random.Range (yo, ye);
			if(h > 4){y = Random.Range (yo+1, ye);}
			if (y > yo) {
				if (mazedata [xo - 1, y] > 10 && mazedata [xe + 1, y] > 10) {
					mazedata [xo - 1, y] = 11;
					mazedata [xe + 1, y] = 11;
					for (int x=xo; x<=xe; x++) {
						mazedata [x, y] = 13;
					}
					mazedata [Random.Range (xo, xe + 1), y] = 3;
					if(h>9){mazedata [Random.Range (xo,xe + 1), y] = 3;Debug.Log("2DoorY");}
					divide (xo, yo, xe, y - 1, 3);
					divide (xo, y + 1, xe, ye, 3);
				} else if (re > 0) {
					divide (xo, yo, xe, ye, re - 1);
				}
			}
		}
	}
}
