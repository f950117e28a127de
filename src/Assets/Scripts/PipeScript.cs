/*
 * Runs one grid pipe: it picks the pipe's sprite and starting angle, tracks which of its four
 * sides are open and matched with the pipes next to it, turns it by a quarter per click, and runs
 * the water fill that spreads from pipe to pipe. Init calls CheckVoisins to find the adjoining
 * pipes and path links, then either RandomTexture or ChangeTexture to choose a sprite. Both end in
 * RandomRotate or InitGame, which set the open sides from the sprite name and pass through
 * MajAngle into MajLinks. MajLinks writes link flags on this pipe and on the adjoining one, and
 * the last pipe in LevelGenerator.l_allPipes starts the grid-wide checks in GameManager. GoWater
 * fills a pipe and scores it in arcade mode, then Delay_afterWater calls GoWater on linked pipes
 * still waiting for water until GameManager's two pipe counters agree.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using EnergyBarToolkit;

/// <summary>
/// go_voisins, b_isLinked and both opening lists share one side numbering, as CheckVoisins assigns
/// it: side 0 is the cell at local x-1, side 1 at y+1, side 2 at x+1 and side 3 at y-1. MajLinks
/// pairs side 0 with the other pipe's side 2 and side 1 with its side 3. A start pipe's side 0 and
/// an end pipe's side 2 count as connections to the outside when no pipe sits there.
/// </summary>
public class PipeScript : MonoBehaviour
{
    /// <summary>
    /// Four slots that CheckVoisins fills with the pipes at the adjoining cells. A slot stays null
    /// where no pipe was found, and MajLinks and GoWater treat that as a grid edge. The list must
    /// already hold four entries, because the code only assigns by index.
    /// </summary>
    public List<GameObject> go_voisins;

    /// <summary>
    /// Quarter-turn index set by MajAngle from the sprite's z angle: 0 near 0 or 360 degrees, 1
    /// near 270, 2 near 180 and 3 near 90. GoWater and Delay_afterWater use it to turn the fill
    /// renderer's grow direction with the sprite. An angle outside those bands leaves the old
    /// value.
    /// </summary>
    public int i_angle;

    /// <summary>
    /// Open sides of the sprite at zero rotation, 1 for open and 0 for closed, set by InitGame from
    /// the sprite name. For example pipe_curve gives {1,0,0,1}, which is open on sides 0 and 3.
    /// </summary>
    public List<int> i_initPipeNodePos; // position des ctes [TOP],[RIGHT],[BOT],[LEFT] 0 ou 1
    /// <summary>
    /// Open sides after rotation. MajAngle derives them from i_initPipeNodePos by shifting indices
    /// by the quarter-turn count, and MajLinks compares them with the same list on the adjoining
    /// pipes.
    /// </summary>
    public List<int> i_currentPipeNodePos; // [angle0][angle90][angle180][angle270] 
    /// <summary>
    /// Per-side link flags with two uses in turn. CheckVoisins first fills them from the generated
    /// path so ChangeTexture can fit a sprite and angle. MajLinks then overwrites them with whether
    /// the open sides actually meet, and GoWater and Delay_afterWater follow them to spread water.
    /// </summary>
    public List<bool> b_isLinked;

    /// <summary>
    /// Marks a pipe on the generated path. Init sends such pipes to ChangeTexture, which fits the
    /// sprite to their path links, and sends the rest to RandomTexture. CheckVoisins counts a link
    /// only toward an adjoining pipe that has this flag.
    /// </summary>
    public bool b_TestIsConnected = false;
    public bool b_isConnectToStart = false;
    public bool b_isConnectToEnd = false;
    public bool isBlockedPipe = false;
    public bool b_isStartPipe = false;
    public bool b_isEndPipe = false;
    public bool b_isFatPipe = false;
    public bool b_isChecked = false;
    public bool b_isConnected = false;
    /// <summary>
    /// Stays true until MajLinks has run once after Init or Reset. On that first pass only the last
    /// pipe in l_allPipes triggers the valve check. Later passes run it every time, though arcade
    /// mode skips it once GameManager.b_isEnd is set.
    /// </summary>
    private bool b_isFirstLaunch = true;
    public bool canPass = false;
    /// <summary>
    /// Arms the pipe for one fill. Callers check it before calling GoWater, and GoWater clears it
    /// at the end, so each pipe fills at most once until something sets it again.
    /// </summary>
    public bool b_canWater = false;
    /// <summary>
    /// Held from Rotate until EndRotate. OnClick refuses clicks while it is set, so a second click
    /// cannot start a tween from an angle that is about to change.
    /// </summary>
    private bool b_isRotate = false;
    public bool b_isMoving = false;
	public bool b_containCreature = false;
	public bool needToRotate = false;

    /// <summary>
    /// Number of path links CheckVoisins found, plus one for the start role and one for the end
    /// role. ChangeTexture and RandomRotate choose sprite and angle from it. CheckVoisins only ever
    /// adds to it, so it depends on Reset zeroing it before the next Init.
    /// </summary>
    public int linksNum = 0;
    /// <summary>
    /// Score value set by InitGame from the sprite: 15 for straight, 20 for curve, 10 for cross and
    /// 50 when blocked. In arcade mode GoWater multiplies it by currentCoefMultiplicator.
    /// </summary>
    public int points = 0;
    public string initSprite;
    /// <summary>
    /// Sprite code last passed to dynamicChangeTexture. GoWater uses it to index GameManager.modele
    /// for the fill texture and, in arcade mode, to restore the unblocked sprite.
    /// </summary>
    public int baseTextureID;
    /// <summary>
    /// Tween endpoints in whole degrees. i_pipeRotate is the resting angle, and after
    /// InitRotateTween or EndRotate i_targetRotate is 90 below it. Neither is wrapped, so repeated
    /// clicks take them through 0, -90, -180 and lower, while MajAngle reads the wrapped
    /// eulerAngles instead.
    /// </summary>
    private int i_targetRotate = 0;
    private int i_pipeRotate = 0;
    /// <summary>
    /// When set, and needToRotate is clear, ChangeTexture keeps the fitted angle instead of calling
    /// RandomRotate.
    /// </summary>
    public bool dontMove = false;
    /// <summary>
    /// InitGame clears it and GoWater sets it, so an arcade pipe adds its points once per fill
    /// after each InitGame.
    /// </summary>
    private bool scoreChecked = false;

    /// <summary>
    /// Transform of the child that carries the TweenRotation, resolved in InitRotateTween. Its name
    /// is the sprite-type key (pipe, pipe_curve, pipe_fatCross and so on) that InitGame and
    /// RandomRotate switch on. Its z angle is the pipe's orientation.
    /// </summary>
    Transform t_pipe;

    private FilledRenderer3D filledRenderer;
    private EnergyBar energyBar;

    /// <summary>
    /// Path links of this pipe. CheckVoisins tests slots 0 to 3, both on this pipe and on the
    /// adjoining one, so the list needs at least four entries.
    /// </summary>
    public List<GameObject> go_child;
    
    public GameObject go_parent;

    public bool b_isEBT = false;
    public bool b_isFalling = false;

    private TweenRotation TR_pipe;
    public UISprite SPR_pipe;
    public TweenPosition TP_pipe;

    /// <summary>
    /// Tween for the bonus icon. Init moves the icon under panelBonus and sets its end point there.
    /// dynamicChangeTexture sets its start point and plays it when a bonus is rolled. Reset moves
    /// it back under this pipe.
    /// </summary>
    public TweenPosition TP_bonus;
    /// <summary>
    /// -1 when the pipe carries no bonus, otherwise 0, 1 or 2. The value also picks the
    /// GameManager.bonus entry used as the icon sprite.
    /// </summary>
    public int bonusID;

    public GameObject particleSmoke;

    /// <summary>
    /// Offset and angles for the smoke effect, written by GoWater for the last side that matched.
    /// They keep their earlier values when no side matches.
    /// </summary>
    private Vector3 particlePosition;
    private Vector3 particleRotation;

    public GameObject currentParticle;

    void Awake()
    {
        // Looks up the fill renderer and bar among the children and caches the rotation tween, so
        // t_pipe exists before Init appends to its name.
        filledRenderer = GetComponentInChildren<FilledRenderer3D>();
        energyBar = GetComponentInChildren<EnergyBar>();

        InitRotateTween();
    }
	
	public void Init()
    {
        // Moves the bonus icon to the shared bonus panel and places it on the pipe. It then stores
        // that local position in the panel as the tween end point, which a bonus roll in
        // dynamicChangeTexture plays toward.
        TP_bonus.transform.parent = GameManager.Instance.panelBonus;
        TP_bonus.gameObject.layer = 13;
        TP_bonus.transform.position = this.transform.position;
        TP_bonus.to = TP_bonus.transform.localPosition;

        if (SaveVar.Instance != null)
        {
            // Shows the TutoRotate object over the start pipe on level 1 when the first character
            // of prefTuto.val is T, or on level 2 when the second one is. The activeSelf check
            // stops a later start pipe from moving a hint that is already shown.
            if (SaveVar.Instance.prefTuto.val.Substring(0, 1) == "T" && b_isStartPipe && !GameManager.Instance.TutoRotate.activeSelf && SaveVar.Instance.currentLevel == 1)
            {
                GameManager.Instance.TutoRotate.SetActive(true);
                GameManager.Instance.TutoRotate.transform.position = this.transform.position;
            }
            if (SaveVar.Instance.prefTuto.val.Substring(1, 1) == "T" && b_isStartPipe && !GameManager.Instance.TutoRotate.activeSelf && SaveVar.Instance.currentLevel == 2)
            {
                GameManager.Instance.TutoRotate.SetActive(true);
                GameManager.Instance.TutoRotate.transform.position = this.transform.position;
            }
        }

        // Must come before the texture choice, because it fills go_voisins, b_isLinked and
        // linksNum, which ChangeTexture reads.
        CheckVoisins();

        // Repeats the Awake lookups when the renderer reference is still null here, so GoWater and
        // Reset have their components and t_pipe is set before the sprite name is built.
        if (filledRenderer == null)
        {
            filledRenderer = GetComponentInChildren<FilledRenderer3D>();
            energyBar = GetComponentInChildren<EnergyBar>();
            InitRotateTween();
        }


        // Pipes off the generated path get a random sprite and angle. Path pipes get a sprite that
        // fits their path links.
        if (b_TestIsConnected == false)
        {
            RandomTexture();
        }
        else
        {
            ChangeTexture();
        }  
    }

    /// <summary>
    /// Start and end pipes first get a link to the outside on side 0 or side 2. Each entry of
    /// l_coord, whose index matches l_allPipes, lying one unit left, up, right or down is stored in
    /// the matching go_voisins slot. A link is counted only if that pipe has b_TestIsConnected and
    /// either lists this pipe among its go_child slots 0 to 3 or appears among this pipe's.
    /// Example: a path pipe with one path link at x-1 and one at x+1 ends with links on sides 0 and
    /// 2 and linksNum 2.
    /// </summary>
    void CheckVoisins()
    {
        if (b_isStartPipe)
        {
            b_isLinked[0] = true;
            linksNum++;

        }
        if (b_isEndPipe)
        {
            b_isLinked[2] = true;
            linksNum++;
        }

        for (int i = 0; i < LevelGenerator.Instance.l_coord.Count; i++)
        {
            if (LevelGenerator.Instance.l_allPipes[i] != null)
            {
                // The target cells come from localPosition, so grid pipes must share one parent
                // and sit one unit apart. Unity's Vector2 equality allows a tiny tolerance, so
                // small float drift still matches.
                Vector2 v_rechercheLeft = new Vector2(this.transform.localPosition.x - 1.0f, this.transform.localPosition.y);
                Vector2 v_rechercheTop = new Vector2(this.transform.localPosition.x, this.transform.localPosition.y + 1.0f);
                Vector2 v_rechercheRight = new Vector2(this.transform.localPosition.x + 1.0f, this.transform.localPosition.y);
                Vector2 v_rechercheBottom = new Vector2(this.transform.localPosition.x, this.transform.localPosition.y - 1.0f);

                // Each coordinate can fill at most one slot. Since the four targets always differ,
                // the else-if chain loses no match.
                if (LevelGenerator.Instance.l_coord[i] == v_rechercheLeft)
                {
                    go_voisins[0] = LevelGenerator.Instance.l_allPipes[i];
                    if (LevelGenerator.Instance.l_allPipes[i].GetComponent<PipeScript>().b_TestIsConnected == true)
                    {
                        if (go_voisins[0].GetComponent<PipeScript>().b_TestIsConnected == true
                            && (go_voisins[0].GetComponent<PipeScript>().go_child[0] == this.gameObject || go_voisins[0].GetComponent<PipeScript>().go_child[1] == this.gameObject || go_voisins[0].GetComponent<PipeScript>().go_child[2] == this.gameObject || go_voisins[0].GetComponent<PipeScript>().go_child[3] == this.gameObject))
                        {
                            b_isLinked[0] = true;
                            linksNum++;
                        }
                        else if (go_voisins[0] == go_child[0] || go_voisins[0] == go_child[1] || go_voisins[0] == go_child[2] || go_voisins[0] == go_child[3])
                        {
                            b_isLinked[0] = true;
                            linksNum++;
                        }
                    }
                }
                else if (LevelGenerator.Instance.l_coord[i] == v_rechercheTop)
                {
                    go_voisins[1] = LevelGenerator.Instance.l_allPipes[i];
                    if (LevelGenerator.Instance.l_allPipes[i].GetComponent<PipeScript>().b_TestIsConnected == true)
                    {
                        if (go_voisins[1].GetComponent<PipeScript>().b_TestIsConnected == true
                            && (go_voisins[1].GetComponent<PipeScript>().go_child[0] == this.gameObject || go_voisins[1].GetComponent<PipeScript>().go_child[1] == this.gameObject || go_voisins[1].GetComponent<PipeScript>().go_child[2] == this.gameObject || go_voisins[1].GetComponent<PipeScript>().go_child[3] == this.gameObject))
                        {
                            b_isLinked[1] = true;
                            linksNum++;
                        }
                        else if (go_voisins[1] == go_child[0] || go_voisins[1] == go_child[1] || go_voisins[1] == go_child[2] || go_voisins[1] == go_child[3])
                        {
                            b_isLinked[1] = true;
                            linksNum++;
                        }
                    }
                }
                else if (LevelGenerator.Instance.l_coord[i] == v_rechercheRight)
                {
                    go_voisins[2] = LevelGenerator.Instance.l_allPipes[i];
                    if (LevelGenerator.Instance.l_allPipes[i].GetComponent<PipeScript>().b_TestIsConnected == true)
                    {
                        if (go_voisins[2].GetComponent<PipeScript>().b_TestIsConnected == true
                            && (go_voisins[2].GetComponent<PipeScript>().go_child[0] == this.gameObject || go_voisins[2].GetComponent<PipeScript>().go_child[1] == this.gameObject || go_voisins[2].GetComponent<PipeScript>().go_child[2] == this.gameObject || go_voisins[2].GetComponent<PipeScript>().go_child[3] == this.gameObject))
                        {
                            b_isLinked[2] = true;
                            linksNum++;
                        }
                        else if (go_voisins[2] == go_child[0] || go_voisins[2] == go_child[1] || go_voisins[2] == go_child[2] || go_voisins[2] == go_child[3])
                        {
                            b_isLinked[2] = true;
                            linksNum++;
                        }
                    }
                }
                else if (LevelGenerator.Instance.l_coord[i] == v_rechercheBottom)
                {
                    go_voisins[3] = LevelGenerator.Instance.l_allPipes[i];
                    if (LevelGenerator.Instance.l_allPipes[i].GetComponent<PipeScript>().b_TestIsConnected == true)
                    {
                        if (go_voisins[3].GetComponent<PipeScript>().b_TestIsConnected == true
                            && (go_voisins[3].GetComponent<PipeScript>().go_child[0] == this.gameObject || go_voisins[3].GetComponent<PipeScript>().go_child[1] == this.gameObject || go_voisins[3].GetComponent<PipeScript>().go_child[2] == this.gameObject || go_voisins[3].GetComponent<PipeScript>().go_child[3] == this.gameObject))
                        {
                            b_isLinked[3] = true;
                            linksNum++;
                        }
                        else if (go_voisins[3] == go_child[0] || go_voisins[3] == go_child[1] || go_voisins[3] == go_child[2] || go_voisins[3] == go_child[3])
                        {
                            b_isLinked[3] = true;
                            linksNum++;
                        }
                    }
                }
            }
        }

    }

    /// <summary>
    /// Picks a sprite for a pipe off the path with uneven odds. Range(0, 6) returns 0 to 5, so
    /// curve gets 2/6, straight 3/6 and cross 1/6. The suffix is appended to t_pipe.name, which
    /// Reset leaves as pipe, giving the pipe_curve, pipe_straight or pipe_cross keys InitGame
    /// switches on. RandomRotate then sets the angle.
    /// </summary>
    void RandomTexture()
    {
        //Random Texture

        int index = UnityEngine.Random.Range(0, 6);
        switch (index)
        {
            case 0:
                dynamicChangeTexture(2);
                t_pipe.name += "_curve";
                break;
            case 1:
                dynamicChangeTexture(2);
                t_pipe.name += "_curve";
                break;
            case 2:
                dynamicChangeTexture(0);
                t_pipe.name += "_straight";
                break;
            case 3:
                dynamicChangeTexture(0);
                t_pipe.name += "_straight";
                break;
            case 4:
                dynamicChangeTexture(0);
                t_pipe.name += "_straight";
                break;
            case 5:
                dynamicChangeTexture(1);
                t_pipe.name += "_cross";
                break;
        }

        //Random Rotation
        RandomRotate();
    }

    /// <summary>
    /// Sets the starting angle, then runs InitRotateTween and InitGame so the tween endpoints and
    /// open sides follow it. Arcade mode adds a random quarter turn. Outside arcade mode, with
    /// needToRotate set, it applies fixed offsets chosen by sprite, role and linksNum and clears
    /// needToRotate; without that flag it adds a random quarter turn.
    /// </summary>
    void RandomRotate()
    {
        if (LevelGenerator.Instance.isArcadeMode)
        {
            // Range(0, 4) returns 0 to 3, and each value maps to one of four quarter turns with
            // equal odds. The turn is added to whatever angle the pipe already has, including one
            // fitted by ChangeTexture.
            int indexRotate = UnityEngine.Random.Range(0, 4);
            int rotation = 0;
            switch (indexRotate)
            {
                case 0:
                    rotation = 0;
                    break;
                case 1:
                    rotation = -90;
                    break;
                case 2:
                    rotation = 180;
                    break;
                case 3:
                    rotation = 90;
                    break;
            }
            t_pipe.localEulerAngles += new Vector3(0, 0, rotation);
        }
        else
        {
            if (needToRotate)
            {
				// Only the thin sprites take fixed offsets here. A pipe_plus that is not the end
				// pipe hands the work to the end pipe. Any other name gets no turn, and
				// needToRotate is still cleared below.
				if (t_pipe.name == "pipe_straight" ||
					t_pipe.name == "pipe_curve" ||
					t_pipe.name == "pipe_cross")
				{

					// With three links, a start pipe gets an extra half turn from its current
					// angle when the level's prefTuto.val character is T, and is set to exactly
					// 180 degrees in the F cases and on levels above 2. The end pipe is set to 0.
					// Other pipes add an offset that depends on which three sides are linked.
					if (linksNum == 3)
					{
						if (b_isStartPipe)
						{

							if ((SaveVar.Instance.prefTuto.val.Substring(0, 1) == "T" && SaveVar.Instance.currentLevel == 1)
								|| (SaveVar.Instance.prefTuto.val.Substring(1, 1) == "T" && SaveVar.Instance.currentLevel == 2))
							{
								t_pipe.localEulerAngles += new Vector3(0, 0, 180);
							}
							else if ((SaveVar.Instance.prefTuto.val.Substring(0, 1) == "F" && SaveVar.Instance.currentLevel == 1)
								|| (SaveVar.Instance.prefTuto.val.Substring(1, 1) == "F" && SaveVar.Instance.currentLevel == 2)
								|| SaveVar.Instance.currentLevel > 2)
							{
								t_pipe.localEulerAngles = new Vector3(0, 0, 180);
								needToRotate = false;
							}
						}

						if (b_isEndPipe)
						{
							t_pipe.localEulerAngles = new Vector3(0, 0, 0);
							needToRotate = false;
						}

						// With exactly three of four sides linked, exactly one of these triples
						// matches. For example, links on sides 0, 1 and 2 add -90.
						if (!b_isStartPipe && !b_isEndPipe)
						{
							if (b_isLinked[0] && b_isLinked[1] && b_isLinked[2])
							{
								t_pipe.localEulerAngles += new Vector3(0, 0, -90);
								needToRotate = false;
							}
							if (b_isLinked[1] && b_isLinked[2] && b_isLinked[3])
							{
								t_pipe.localEulerAngles += new Vector3(0, 0, 180);
								needToRotate = false;
							}
							if (b_isLinked[2] && b_isLinked[3] && b_isLinked[0])
							{
								t_pipe.localEulerAngles += new Vector3(0, 0, 90);
								needToRotate = false;
							}
							if (b_isLinked[3] && b_isLinked[0] && b_isLinked[1])
							{
								t_pipe.localEulerAngles += new Vector3(0, 0, 180);
								needToRotate = false;
							}
						}
					}
					else if (linksNum == 2)
					{
						// With two links, a start pipe in the T case turns a further 90 for
						// straight or curve, or 180 for cross. In the F cases and on levels above
						// 2 it is set to exactly 180.
						if (b_isStartPipe)
						{
							if ((SaveVar.Instance.prefTuto.val.Substring(0, 1) == "T" && SaveVar.Instance.currentLevel == 1)
								|| (SaveVar.Instance.prefTuto.val.Substring(1, 1) == "T" && SaveVar.Instance.currentLevel == 2))
							{
								if (t_pipe.name == "pipe_straight" || t_pipe.name == "pipe_curve")
								{
									t_pipe.localEulerAngles += new Vector3(0, 0, 90);
								}
								else
								{
									t_pipe.localEulerAngles += new Vector3(0, 0, 180);
								}
							}
							else if ((SaveVar.Instance.prefTuto.val.Substring(0, 1) == "F" && SaveVar.Instance.currentLevel == 1)
								|| (SaveVar.Instance.prefTuto.val.Substring(1, 1) == "F" && SaveVar.Instance.currentLevel == 2)
								|| SaveVar.Instance.currentLevel > 2)
							{
								t_pipe.localEulerAngles = new Vector3(0, 0, 180);
								needToRotate = false;
							}
						}

						if (b_isEndPipe)
						{
							t_pipe.localEulerAngles = new Vector3(0, 0, 0);
							needToRotate = false;
						}
						if (!b_isStartPipe && !b_isEndPipe)
						{
							// Opposite links add -90 and adjacent links add 180. Each click lowers
							// the angle by a further 90, so a straight moved -90 from its previous
							// angle lines up again after one click: at 180 degrees apart a
							// straight has the same open sides.
							if (b_isLinked[0] && b_isLinked[2] || b_isLinked[1] && b_isLinked[3])
							{
                            	//rotate
                            	t_pipe.localEulerAngles += new Vector3(0, 0, -90);
                            	needToRotate = false;
                       		}
                            else if ((b_isLinked[0] && b_isLinked[1]) || (b_isLinked[1] && b_isLinked[2]) || (b_isLinked[2] && b_isLinked[3]) || (b_isLinked[3] && b_isLinked[0]))
                            {
                            	t_pipe.localEulerAngles += new Vector3(0, 0, 180);
                            	needToRotate = false;
                            }
                        }
                    }
				}
				else if (t_pipe.name == "pipe_plus" && this != GameManager.Instance.s_endPipe)
				{
					GameManager.Instance.s_endPipe.needToRotate = true;
					if (GameManager.Instance.s_endPipe.t_pipe == null)
					{
						GameManager.Instance.s_endPipe.t_pipe = GameManager.Instance.s_endPipe.GetComponentInChildren<TweenRotation>().transform;

					}
					if (GameManager.Instance.s_endPipe.t_pipe.name != "pipe") {
						GameManager.Instance.s_endPipe.ReCheck_Rotate ();
					}
				}
				// Cleared after every branch, so the MajLinks pass this call leads to, which comes
				// back here while the flag is set, does not apply the offsets again.
				needToRotate = false;
            }
            else
            {
                // Without needToRotate, the angle gets a random quarter turn with equal odds, the
                // same as in arcade mode.
                int indexRotate = UnityEngine.Random.Range(0, 4);
                int rotation = 0;
                switch (indexRotate)
                {
                    case 0:
                        rotation = 0;
                        break;
                    case 1:
                        rotation = -90;
                        break;
                    case 2:
                        rotation = 180;
                        break;
                    case 3:
                        rotation = 90;
                        break;
                }
                t_pipe.localEulerAngles += new Vector3(0, 0, rotation);
            }
        }
        // The tween endpoints are refreshed from the new angle before InitGame derives open sides
        // and links from it.
        InitRotateTween();
        InitGame();
    }

    /// <summary>
    /// Chooses a sprite and fitted angle for a path pipe from linksNum and b_isLinked, assuming
    /// t_pipe starts at zero and is named pipe. Each offset turns the sprite's zero-angle openings
    /// onto the linked sides. Example: pipe_curve is open on sides 0 and 3 at zero; links on 0 and
    /// 1 add -90, and MajAngle at 270 degrees reads {1,1,0,0}. Afterwards the angle is either
    /// scrambled by RandomRotate or kept.
    /// </summary>
    void ChangeTexture()
    {
        if (b_isFatPipe == false)
        {
            //END
            if (linksNum >= 4)
            {
                // Four or more links get the all-open pipe_plus. That count fails every later
                // branch, so no angle is added.
                dynamicChangeTexture(3);
                t_pipe.name += "_plus";
            }
            //cross
            if (linksNum == 3)
            {
                // Three links use pipe_cross, which at zero is closed only on side 2. The one
                // matching check below turns that closed side to the unlinked one; for example,
                // links on 1, 2 and 3 add 180, giving {0,1,1,1}.
                dynamicChangeTexture(1);
                t_pipe.name += "_cross";

                if (b_isLinked[0] == true && b_isLinked[1] == true && b_isLinked[2] == true)
                {
                    t_pipe.localEulerAngles += new Vector3(0, 0, -90);
                }
                if (b_isLinked[1] == true && b_isLinked[2] == true && b_isLinked[3] == true)
                {
                    t_pipe.localEulerAngles += new Vector3(0, 0, 180);
                }
                if (b_isLinked[2] == true && b_isLinked[3] == true && b_isLinked[0] == true)
                {
                    t_pipe.localEulerAngles += new Vector3(0, 0, 90);
                }
                if (b_isLinked[3] == true && b_isLinked[0] == true && b_isLinked[1] == true)
                {
                    t_pipe.localEulerAngles += new Vector3(0, 0, 0);
                }

            }
            //Link
            else if (linksNum > 1 && linksNum < 3)
            {
                // Opposite links use pipe_straight two times in three and pipe_cross one time in
                // three. The cross still covers both linked sides because it is closed on only one
                // side.
                if (b_isLinked[0] == true && b_isLinked[2] == true
                    || b_isLinked[1] == true && b_isLinked[3] == true)
                {
                    int index = UnityEngine.Random.Range(0, 3);
                    switch (index)
                    {
                        case 0:
                            dynamicChangeTexture(0);
                            t_pipe.name += "_straight";
                            break;
                        case 1:
                            dynamicChangeTexture(0);
                            t_pipe.name += "_straight";
                            break;
                        case 2:
                            dynamicChangeTexture(1);
                            t_pipe.name += "_cross";
                            break;
                    }
                    if (b_isLinked[0] == true && b_isLinked[2] == true)
                    {
                        // Links on sides 0 and 2 need a quarter turn. +90 and -90 both open those
                        // two sides, so the random choice only changes the look.
                        int indexRotate = UnityEngine.Random.Range(0, 2);
                        int rotation = 0;
                        switch (indexRotate)
                        {
                            case 0:
                                rotation = 90;
                                break;
                            case 1:
                                rotation = -90;
                                break;
                        }
                        t_pipe.localEulerAngles += new Vector3(0, 0, rotation);
                    }

                    else
                    {
                        // Links on sides 1 and 3 already match the straight at zero, and 0 or 180
                        // both keep those sides open.
                        int indexRotate = UnityEngine.Random.Range(0, 2);
                        int rotation = 0;
                        switch (indexRotate)
                        {
                            case 0:
                                rotation = 0;
                                break;
                            case 1:
                                rotation = 180;
                                break;
                        }
                        t_pipe.localEulerAngles += new Vector3(0, 0, rotation);
                    }
                }
                else if (b_isLinked[0] == true && b_isLinked[1] == true
                    || b_isLinked[1] == true && b_isLinked[2] == true
                    || b_isLinked[2] == true && b_isLinked[3] == true
                    || b_isLinked[3] == true && b_isLinked[0] == true)
                {
                    // Adjacent links use pipe_curve two times in three and pipe_cross one time in
                    // three. Each adjacent pair has its own offset below; for example, links on 2
                    // and 3 add 90, and the curve at 90 reads {0,0,1,1}.
                    int index = UnityEngine.Random.Range(0, 3);
                    switch (index)
                    {
                        case 0:
                            dynamicChangeTexture(2);
                            t_pipe.name += "_curve";
                            break;
                        case 1:
                            dynamicChangeTexture(2);
                            t_pipe.name += "_curve";
                            break;
                        case 2:
                            dynamicChangeTexture(1);
                            t_pipe.name += "_cross";
                            break;
                    }
                    if (b_isLinked[0] == true && b_isLinked[1] == true)
                    {
                        t_pipe.localEulerAngles += new Vector3(0, 0, -90);
                    }
                    if (b_isLinked[1] == true && b_isLinked[2] == true)
                    {
                        t_pipe.localEulerAngles += new Vector3(0, 0, 180);
                    }
                    if (b_isLinked[2] == true && b_isLinked[3] == true)
                    {
                        t_pipe.localEulerAngles += new Vector3(0, 0, 90);
                    }
                    if (b_isLinked[3] == true && b_isLinked[0] == true)
                    {
                        t_pipe.localEulerAngles += new Vector3(0, 0, 0);
                    }
                }
            }
            //One link
            else if (linksNum == 1)
            {
                // A single link picks curve, straight or cross with equal odds and turns it so the
                // linked side is open. For example, a link on side 1 adds 180, and the curve at
                // 180 reads {0,1,1,0}.
                int index = UnityEngine.Random.Range(0, 3);
                switch (index)
                {
                    case 0:
                        dynamicChangeTexture(2);
                        t_pipe.name += "_curve";
                        break;
                    case 1:
                        dynamicChangeTexture(0);
                        t_pipe.name += "_straight";
                        break;
                    case 2:
                        dynamicChangeTexture(1);
                        t_pipe.name += "_cross";
                        break;
                }

                if (b_isLinked[0] == true)
                {
                    t_pipe.localEulerAngles += new Vector3(0, 0, -90);
                }
                if (b_isLinked[1] == true)
                {
                    t_pipe.localEulerAngles += new Vector3(0, 0, 180);
                }
                if (b_isLinked[2] == true)
                {
                    t_pipe.localEulerAngles += new Vector3(0, 0, 90);
                }
                if (b_isLinked[3] == true)
                {
                    t_pipe.localEulerAngles += new Vector3(0, 0, 0);
                }
            }
        }
        else
        {
            //on ajoute le tuyou dans la liste de tuyau plein pour maj le count
			GameManager.Instance.l_allFatPipes.Add(this.GetComponentInChildren<EnergyBar3DBase>());
			// With the add to l_allFatPipes above, this registers the fat pipe with GameManager
			// before its sprite is picked. Fat sprites have other zero-angle openings (fatStraight
			// {1,0,1,0}, fatCurve {0,1,1,0}, fatCross {1,1,1,0}), so their offsets differ from the
			// thin branch.
			GameManager.Instance.creaturesDispo++;
			//END
			if (linksNum >= 3)
            {
                // Three or more links use fatCross, which at zero is closed only on side 3. With
                // exactly three links, one check below moves that closed side to the unlinked one;
                // for example, links on 1, 2 and 3 add -90, giving {0,1,1,1}.
                dynamicChangeTexture(5);
                t_pipe.name += "_fatCross";

                if (b_isLinked[0] == true && b_isLinked[1] == true && b_isLinked[2] == true)
                {
                    t_pipe.localEulerAngles += new Vector3(0, 0, 0);
                }
                if (b_isLinked[1] == true && b_isLinked[2] == true && b_isLinked[3] == true)
                {
                    t_pipe.localEulerAngles += new Vector3(0, 0, -90);
                }
                if (b_isLinked[2] == true && b_isLinked[3] == true && b_isLinked[0] == true)
                {
                    t_pipe.localEulerAngles += new Vector3(0, 0, 180);
                }
                if (b_isLinked[3] == true && b_isLinked[0] == true && b_isLinked[1] == true)
                {
                    t_pipe.localEulerAngles += new Vector3(0, 0, 90);
                }
            }
            //Link
            else if (linksNum == 2)
            {
                if (b_isLinked[0] == true && b_isLinked[1] == true
                    || b_isLinked[1] == true && b_isLinked[2] == true
                    || b_isLinked[2] == true && b_isLinked[3] == true
                    || b_isLinked[3] == true && b_isLinked[0] == true)
                {
                    // Adjacent links use fatCurve or fatCross with even odds. For example, links
                    // on 0 and 1 add 90, and fatCurve at 90 reads {1,1,0,0}.
                    int index = UnityEngine.Random.Range(0, 2);
                    switch (index)
                    {
                        case 0:
                            dynamicChangeTexture(6);
                            t_pipe.name += "_fatCurve";
                            break;
                        case 1:
                            dynamicChangeTexture(5);
                            t_pipe.name += "_fatCross";
                            break;

                    }
                    if (b_isLinked[0] == true && b_isLinked[1] == true)
                    {
                        t_pipe.localEulerAngles += new Vector3(0, 0, 90);
                    }
                    if (b_isLinked[1] == true && b_isLinked[2] == true)
                    {
                        t_pipe.localEulerAngles += new Vector3(0, 0, 0);
                    }
                    if (b_isLinked[2] == true && b_isLinked[3] == true)
                    {
                        t_pipe.localEulerAngles += new Vector3(0, 0, -90);
                    }
                    if (b_isLinked[3] == true && b_isLinked[0] == true)
                    {
                        t_pipe.localEulerAngles += new Vector3(0, 0, 180);
                    }
                }
                else if (b_isLinked[0] == true && b_isLinked[2] == true
                    || b_isLinked[1] == true && b_isLinked[3] == true
                    )
                {
                    // Opposite links use fatStraight or fatCross with even odds. fatStraight is
                    // open on sides 0 and 2 at zero, so here it is links on 1 and 3 that need the
                    // quarter turn.
                    int index = UnityEngine.Random.Range(0, 2);
                    switch (index)
                    {
                        case 0:
                            dynamicChangeTexture(4);
                            t_pipe.name += "_fatStraight";
                            break;
                        case 1:
                            dynamicChangeTexture(5);
                            t_pipe.name += "_fatCross";
                            break;
                    }
                    if (b_isLinked[1] == true && b_isLinked[3] == true)
                    {
                        int indexRotate = UnityEngine.Random.Range(0, 2);
                        int rotation = 0;
                        switch (indexRotate)
                        {
                            case 0:
                                rotation = 90;
                                break;
                            case 1:
                                rotation = -90;
                                break;
                        }
                        t_pipe.localEulerAngles += new Vector3(0, 0, rotation);
                    }
                    else
                    {
                        //right-left
                        //chnage rotation
                        int indexRotate = UnityEngine.Random.Range(0, 2);
                        int rotation = 0;
                        switch (indexRotate)
                        {
                            case 0:
                                rotation = 0;
                                break;
                            case 1:
                                rotation = 180;
                                break;
                        }
                        t_pipe.localEulerAngles += new Vector3(0, 0, rotation);
                    }
                }
            }
            //One link
            else if (linksNum == 1)
            {
                // A single link picks fatStraight, fatCurve or fatCross with equal odds, each
                // turned so the linked side is open; for example, a link on side 0 adds 180.
                int index = UnityEngine.Random.Range(0, 3);
                switch (index)
                {
                    case 0:
                        dynamicChangeTexture(4);
                        t_pipe.name += "_fatStraight";
                        break;
                    case 1:
                        dynamicChangeTexture(6);
                        t_pipe.name += "_fatCurve";
                        break;
                    case 2:
                        dynamicChangeTexture(5);
                        t_pipe.name += "_fatCross";
                        break;
                }

                if (b_isLinked[0] == true)
                {
                    t_pipe.localEulerAngles += new Vector3(0, 0, 180);
                }
                if (b_isLinked[1] == true)
                {
                    t_pipe.localEulerAngles += new Vector3(0, 0, 90);
                }
                if (b_isLinked[2] == true)
                {
                    t_pipe.localEulerAngles += new Vector3(0, 0, 0);
                }
                if (b_isLinked[3] == true)
                {
                    t_pipe.localEulerAngles += new Vector3(0, 0, -90);
                }
            }
        }
        //rotate
        if (LevelGenerator.Instance.CheatMode == false)
        {
            // Outside cheat mode the fitted angle is kept only when dontMove is set and
            // needToRotate is clear. Otherwise RandomRotate scrambles it, by fixed offsets when
            // needToRotate is set outside arcade mode, or at random. Cheat mode always keeps the
            // fitted angle. The kept-angle paths must call InitRotateTween and InitGame
            // themselves, since RandomRotate would otherwise do it.
            if (needToRotate || !dontMove)
            {
                RandomRotate();
            }
            else
            {
                InitRotateTween();
                //still need to make init
                InitGame();
            }
        }
        else
        {
            InitRotateTween();
            //need to make init, pipes locked but we want to work on them
            InitGame();
        }
    }

    /// <summary>
    /// Sets the zero-angle openings and the score value from t_pipe.name, then MajAngle turns them
    /// to the current angle. A name not listed leaves the previous openings in place. A blocked
    /// pipe scores 50 whatever its sprite. scoreChecked is cleared so the next GoWater scores
    /// again.
    /// </summary>
    public void InitGame()
    {
        scoreChecked = false;
        //Init Position
        switch (t_pipe.name)
        {
            //position Y positive, position X positive, position Y negative, position X negative
            //pipes
            case "pipe_straight":
                i_initPipeNodePos[0] = 0;
                i_initPipeNodePos[1] = 1;
                i_initPipeNodePos[2] = 0;
                i_initPipeNodePos[3] = 1;
                points = 15;
                break;
            case "pipe_curve":
                i_initPipeNodePos[0] = 1;
                i_initPipeNodePos[1] = 0;
                i_initPipeNodePos[2] = 0;
                i_initPipeNodePos[3] = 1;
                points = 20;
                break;
            case "pipe_cross":
                i_initPipeNodePos[0] = 1;
                i_initPipeNodePos[1] = 1;
                i_initPipeNodePos[2] = 0;
                i_initPipeNodePos[3] = 1;
                points = 10;
                break;
            //creature pipes
            case "pipe_fatStraight":
                i_initPipeNodePos[0] = 1;
                i_initPipeNodePos[1] = 0;
                i_initPipeNodePos[2] = 1;
                i_initPipeNodePos[3] = 0;
                break;
            case "pipe_fatCurve":
                i_initPipeNodePos[0] = 0;
                i_initPipeNodePos[1] = 1;
                i_initPipeNodePos[2] = 1;
                i_initPipeNodePos[3] = 0;
                break;
            case "pipe_fatCross":
                i_initPipeNodePos[0] = 1;
                i_initPipeNodePos[1] = 1;
                i_initPipeNodePos[2] = 1;
                i_initPipeNodePos[3] = 0;
                break;
            //finish pipe
            case "pipe_plus":
                i_initPipeNodePos[0] = 1;
                i_initPipeNodePos[1] = 1;
                i_initPipeNodePos[2] = 1;
                i_initPipeNodePos[3] = 1;
                break;
            //fill pipe (do it the texture)
            case "pipe":
                // The bare name pipe, which Reset gives, has no open side, so it links with
                // nothing.
                i_initPipeNodePos[0] = 0;
                i_initPipeNodePos[1] = 0;
                i_initPipeNodePos[2] = 0;
                i_initPipeNodePos[3] = 0;
                break;
        }
        if (isBlockedPipe)
        {
            points = 50;
        }
        MajAngle();
    }
    /// <summary>
    /// Turns the opening list to match the sprite's z angle: at 90 degrees side k takes the
    /// zero-angle value of side k+1 mod 4, at 180 side k+2, at 270 side k+3. Example: pipe_straight
    /// {0,1,0,1} at 90 gives {1,0,1,0}. eulerAngles.z is truncated to an int, so the bands of about
    /// one degree absorb tween leftovers; 269.9 becomes 269. Any other angle leaves the openings
    /// and i_angle as they were. MajLinks runs either way.
    /// </summary>
    void MajAngle()
    {
        int index = (int)t_pipe.eulerAngles.z;
        //[0]
        if (index >= 359 && index <= 360 || index >= 0 && index <= 1)
        {
            i_currentPipeNodePos[0] = i_initPipeNodePos[0];
            i_currentPipeNodePos[1] = i_initPipeNodePos[1];
            i_currentPipeNodePos[2] = i_initPipeNodePos[2];
            i_currentPipeNodePos[3] = i_initPipeNodePos[3];
            i_angle = 0; //pour l'eau
        }
        //[1]
        else if (index >= 269 && index <= 271)
        {
            i_currentPipeNodePos[0] = i_initPipeNodePos[3];
            i_currentPipeNodePos[1] = i_initPipeNodePos[0];
            i_currentPipeNodePos[2] = i_initPipeNodePos[1];
            i_currentPipeNodePos[3] = i_initPipeNodePos[2];
            i_angle = 1;
        }
        //[2]
        else if (index >= 179 && index <= 181)
        {
            i_currentPipeNodePos[0] = i_initPipeNodePos[2];
            i_currentPipeNodePos[1] = i_initPipeNodePos[3];
            i_currentPipeNodePos[2] = i_initPipeNodePos[0];
            i_currentPipeNodePos[3] = i_initPipeNodePos[1];
            i_angle = 2;
        }
        //[3]
        else if (index >= 89 && index <= 91)
        {
            i_currentPipeNodePos[0] = i_initPipeNodePos[1];
            i_currentPipeNodePos[1] = i_initPipeNodePos[2];
            i_currentPipeNodePos[2] = i_initPipeNodePos[3];
            i_currentPipeNodePos[3] = i_initPipeNodePos[0];
            i_angle = 3;
        }
        MajLinks();
    }

    //On mesure l'impact du changement d'angle sur les voisins
    void MajLinks()
    {
        // Re-evaluates each side after a turn and writes the result on both pipes. A side links
        // only when this pipe and the pipe there are open toward each other: this side 0 against
        // its side 2, 1 against 3, 2 against 0, 3 against 1. The other pipe's opposite flag is set
        // or cleared to match. Because both ends are written, each pair is settled by whichever of
        // the two pipes ran this pass later.
        if (go_voisins[0] != null)
        {
            //J'ai des voisins sur le chemins pour visiter
            if (go_voisins[0].GetComponent<PipeScript>().i_currentPipeNodePos[2] == 1 && i_currentPipeNodePos[0] == 1)
            {
                if (b_isLinked[0] == false)
                {
                    b_isLinked[0] = true;
                }
                if (go_voisins[0].GetComponent<PipeScript>().b_isLinked[2] == false)
                {
                    go_voisins[0].GetComponent<PipeScript>().b_isLinked[2] = true;
                }
            }
            else
            {
                if (b_isLinked[0] == true)
                {
                    b_isLinked[0] = false;
                }
                if (go_voisins[0].GetComponent<PipeScript>().b_isLinked[2] == true)
                {
                    go_voisins[0].GetComponent<PipeScript>().b_isLinked[2] = false;
                }
            }
        }
        else if (go_voisins[0] == null && b_isStartPipe == true)
        {
            if (i_currentPipeNodePos[0] == 1)
            {
                if (b_isLinked[0] == false)
                {
                    b_isLinked[0] = true;
                }
                if (b_isConnectToStart == false)
                {
                    b_isConnectToStart = true;
                }
                if (b_isConnected == false)
                {
                    b_isConnected = true;
                }
            }
            else
            {
                if (b_isLinked[0] == true)
                {
                    b_isLinked[0] = false;
                }
                if (b_isConnectToStart == true)
                {
                    b_isConnectToStart = false;
                }
                if (b_isConnected == true)
                {
                    b_isConnected = false;
                }
            }
        }
        else if (go_voisins[0] == null && b_isLinked[0] == true)
        {
            b_isLinked[0] = false;
        }

        if (go_voisins[1] != null)
        {
            if (go_voisins[1].GetComponent<PipeScript>().i_currentPipeNodePos[3] == 1 && i_currentPipeNodePos[1] == 1)
            {
                if (b_isLinked[1] == false)
                {
                    b_isLinked[1] = true;
                }
                if (go_voisins[1].GetComponent<PipeScript>().b_isLinked[3] == false)
                {
                    go_voisins[1].GetComponent<PipeScript>().b_isLinked[3] = true;
                }
            }
            else
            {
                if (b_isLinked[1] == true)
                {
                    b_isLinked[1] = false;
                }
                if (go_voisins[1].GetComponent<PipeScript>().b_isLinked[3] == true)
                {
                    go_voisins[1].GetComponent<PipeScript>().b_isLinked[3] = false;
                }
            }
        }
        else if (b_isLinked[1] == true)
        {
            b_isLinked[1] = false;
        }

        if (go_voisins[2] != null)
        {
            if (go_voisins[2].GetComponent<PipeScript>().i_currentPipeNodePos[0] == 1 && i_currentPipeNodePos[2] == 1)
            {
                if (b_isLinked[2] == false)
                {
                    b_isLinked[2] = true;
                }
                if (go_voisins[2].GetComponent<PipeScript>().b_isLinked[0] == false)
                {
                    go_voisins[2].GetComponent<PipeScript>().b_isLinked[0] = true;
                }
            }
            else
            {
                if (b_isLinked[2] == true)
                {
                    b_isLinked[2] = false;
                }
                if (go_voisins[2].GetComponent<PipeScript>().b_isLinked[0] == true)
                {
                    go_voisins[2].GetComponent<PipeScript>().b_isLinked[0] = false;
                }
            }
        }
        else if (go_voisins[2] == null && b_isEndPipe == true)
        {
            if (i_currentPipeNodePos[2] == 1)
            {
                if (b_isLinked[2] == false)
                {
                    b_isLinked[2] = true;
                }
                if (b_isConnectToEnd == false)
                {
                    b_isConnectToEnd = true;
                }
            }
            else
            {
                if (b_isLinked[2] == true)
                {
                    b_isLinked[2] = false;
                }
                if (b_isConnectToEnd == true)
                {
                    b_isConnectToEnd = false;
                }
            }
        }
        else if (go_voisins[2] == null && b_isLinked[2] == true)
        {
            b_isLinked[2] = false;
        }

        if (go_voisins[3] != null)
        {
            if (go_voisins[3].GetComponent<PipeScript>().i_currentPipeNodePos[1] == 1 && i_currentPipeNodePos[3] == 1)
            {
                if (b_isLinked[3] == false)
                {
                    b_isLinked[3] = true;
                }
                if (go_voisins[3].GetComponent<PipeScript>().b_isLinked[1] == false)
                {
                    go_voisins[3].GetComponent<PipeScript>().b_isLinked[1] = true;
                }
            }
            else
            {
                if (b_isLinked[3] == true)
                {
                    b_isLinked[3] = false;
                }
                if (go_voisins[3].GetComponent<PipeScript>().b_isLinked[1] == true)
                {
                    go_voisins[3].GetComponent<PipeScript>().b_isLinked[1] = false;
                }
            }
        }
        else if (b_isLinked[3] == true)
        {
            b_isLinked[3] = false;
        }
        // While needToRotate is set the pipe is turned again. RandomRotate comes back here through
        // InitGame and MajAngle, and outside arcade mode it has cleared the flag by then, so that
        // pass reaches the checks below.
        if (needToRotate)
        {
            RandomRotate();
        }
        else
        {
            if (b_isFirstLaunch == true)
            {
                // On the first pass after Init, only the last pipe in l_allPipes sets the water
                // colour, recolours both gauges and runs the valve check that fits the mode, so
                // these grid-wide steps run once rather than once per pipe. Every pipe clears its
                // own first-pass flag.
                if (this.gameObject == LevelGenerator.Instance.l_allPipes[LevelGenerator.Instance.l_allPipes.Count - 1])
                {
                    //les tuyaux sont initialié pour pouvoir lancer la gestion
                    GameManager.Instance.WaterColor();
                    GameManager.Instance.s_leftGauge.ChangeColor();
                    GameManager.Instance.s_rightGauge.ChangeColor();
                    if (LevelGenerator.Instance.isArcadeMode)
                    GameManager.Instance.Check_ConnectToValve_ARCADE();
                    else
                    GameManager.Instance.Check_ConnectToValve();
                }
                b_isFirstLaunch = false;
            }
            else
            {
                //on lance notre script de scan des valves dans le pipe End
                //pour savoir si le tuyau est lié à la valve
                if (LevelGenerator.Instance.isArcadeMode)
                {
                    // After a later turn the valve check runs again. In arcade mode it is skipped
                    // once GameManager.b_isEnd is set.
                    if (GameManager.Instance.b_isEnd == false)
                        GameManager.Instance.Check_ConnectToValve_ARCADE();
                }
                else
                    GameManager.Instance.Check_ConnectToValve();

            }
        }

    }

    /// <summary>
    /// Returns the pipe to a blank state before another Init. It clears go_voisins, the first two
    /// go_child slots, links, flags, openings and linksNum, empties the bar, sets bonusID to -1 and
    /// moves the bonus icon back under this pipe, resets the angle, and restores the names that
    /// RandomTexture and ChangeTexture append to. The call with code 7 only records baseTextureID
    /// 7, because no sprite case and no blocked or bonus roll matches that code.
    /// </summary>
    public void Reset()
    {
        go_voisins[3] = go_voisins[2] = go_voisins[1] = go_voisins[0] = null;
        go_child[1] = go_child[0] = null;
        go_parent = null;
        b_isLinked[3] = b_isLinked[2] = b_isLinked[1] = b_isLinked[0] = false;

        scoreChecked = needToRotate = canPass = isBlockedPipe = dontMove = b_isRotate = b_isMoving = b_isFalling = b_isRotate = b_containCreature = b_canWater = b_isConnected = b_isChecked = b_isFatPipe = b_isEndPipe = b_isStartPipe = b_isConnectToEnd = b_isConnectToStart = b_TestIsConnected = false;
        b_isFirstLaunch = true;
        i_initPipeNodePos[3] = i_initPipeNodePos[2] = i_initPipeNodePos[1] = i_initPipeNodePos[0] = linksNum = i_currentPipeNodePos[3] = i_currentPipeNodePos[2] = i_currentPipeNodePos[1] = i_currentPipeNodePos[0] = 0;

        points = baseTextureID = 0;
        energyBar.valueCurrent = 0;
		bonusID = -1;

        TP_bonus.transform.parent = this.transform;
        TP_bonus.gameObject.SetActive(false);
        TP_bonus.from = Vector3.zero;
        TP_bonus.to = Vector3.zero;
        TP_bonus.ResetToBeginning();
        //init autre
        t_pipe.localEulerAngles = Vector3.zero;

        this.name = "[EBT]pipe";
        t_pipe.name = "pipe";

        dynamicChangeTexture(7);
    }
    void Start()
    {
    
    }

	void Update()
    {
	
    }

    /// <summary>
    /// Records the sprite code and shows its sprite: 0 straight, 1 cross, 2 curve, 3 plus, 4 to 6
    /// fat variants; any other code changes only baseTextureID. For codes 0 to 2 in arcade mode,
    /// when the fourth character of prefTuto.val is F, it also rolls for a blocked pipe and, if
    /// that roll fails, for a bonus.
    /// </summary>
    void dynamicChangeTexture(int i)
    {
        baseTextureID = i;

        switch (i)
        {
            case 0:
                SPR_pipe.spriteName = "pipe_straight";
                break;
            case 1:
                SPR_pipe.spriteName = "pipe_cross";
                break;
            case 2:
                SPR_pipe.spriteName = "pipe_curve";
                break;
            case 3:
                SPR_pipe.spriteName = "pipe_plus";
                break;
            case 4:
                SPR_pipe.spriteName = "pipe_fat";
                break;
            case 5:
                SPR_pipe.spriteName = "pipes_cross_fat";
                break;
            case 6:
                SPR_pipe.spriteName = "pipe_curve_fat";
                break;
        }
        if (i == 0 || i == 1 || i == 2)
        {
            if(LevelGenerator.Instance.isArcadeMode && SaveVar.Instance.prefTuto.val.Substring(3,1)=="F")
            {
                // Range(0, x_pipes*y_pipes) excludes the top, so the blocked roll hits with chance
                // 1 in the cell count, for example 1/36 on a 6 by 6 grid. It only takes effect
                // while arcade_numberBlockedPipes is below arcade_maxBlockedPipes. A blocked pipe
                // shows the _blocked sprite, scores 50 and raises that count, and GoWater lowers
                // the count when water reaches the pipe.
                int bloque = UnityEngine.Random.Range(0, LevelGenerator.Instance.x_pipes * LevelGenerator.Instance.y_pipes);
                // A roll of 0 when the blocked count is already at its cap leaves the pipe
                // unblocked and skips the bonus roll, so bonusID keeps its earlier value.
                if (bloque == 0)
                {
                    if (GameManager.Instance.arcade_numberBlockedPipes < GameManager.Instance.arcade_maxBlockedPipes)
                    {
                        isBlockedPipe = true;
                        switch (i)
                        {
                            case 0:
                                SPR_pipe.spriteName = "pipe_straight_blocked";
                                break;
                            case 1:
                                SPR_pipe.spriteName = "pipe_cross_blocked";
                                break;
                            case 2:
                                SPR_pipe.spriteName = "pipe_curve_blocked";
                                break;
                        }
                        points = 50;
                        GameManager.Instance.arcade_numberBlockedPipes++;
                    }
                }
                else
                {
                    //bonus
                    isBlockedPipe = false;
                    // The bonus roll succeeds only on the last value, again 1 in the cell count,
                    // so the overall chance is (n-1)/n times 1/n. On a 6 by 6 grid that is 35/36 ×
                    // 1/36, about 2.7 percent per sprite pick.
                    int bonus = UnityEngine.Random.Range(0, LevelGenerator.Instance.x_pipes * LevelGenerator.Instance.y_pipes);

                    if(bonus == (LevelGenerator.Instance.x_pipes * LevelGenerator.Instance.y_pipes - 1))
                    {
                        if(GameManager.Instance.arcade_numberBonus < GameManager.Instance.arcade_maxBonus)
                        {
                            Debug.Log("BONUS !!!!");
                            // Six outcomes map to three bonuses with uneven odds: id 0 for rolls
                            // 0, 3 and 5 (1/2), id 2 for 2 and 4 (1/3), and id 1 for 1 (1/6). Each
                            // case shows the icon at TP_pipe's position, records that spot as the
                            // tween start, plays the tween and takes its sprite from
                            // GameManager.bonus[bonusID]. The count is raised before the switch,
                            // so every successful roll counts toward arcade_maxBonus.
                            int random_bonus = UnityEngine.Random.Range(0, 6);

                            GameManager.Instance.arcade_numberBonus++;
                            switch (random_bonus)
                            {
                                case 0:
                                    //temps bonus
                                    bonusID = 0;
                                    TP_bonus.gameObject.SetActive(true);
                                    TP_bonus.gameObject.layer = 13;
                                    TP_bonus.transform.position = TP_pipe.transform.position;
                                    TP_bonus.from = TP_bonus.transform.localPosition;
                                    TP_bonus.PlayForward();
                                    TP_bonus.GetComponent<UISprite>().spriteName = GameManager.Instance.bonus[0];
                                    break;
                                case 1:
                                    //speed
                                    bonusID = 1;
                                    TP_bonus.gameObject.SetActive(true);
                                    TP_bonus.gameObject.layer = 13;
                                    TP_bonus.transform.position = TP_pipe.transform.position;
                                    TP_bonus.from = TP_bonus.transform.localPosition;
                                    TP_bonus.PlayForward();
                                    TP_bonus.GetComponent<UISprite>().spriteName = GameManager.Instance.bonus[1];
                                    break;
                                case 2:
                                    //creature
                                    bonusID = 2;
                                    TP_bonus.gameObject.SetActive(true);
                                    TP_bonus.gameObject.layer = 13;
                                    TP_bonus.transform.position = TP_pipe.transform.position;
                                    TP_bonus.from = TP_bonus.transform.localPosition;
                                    TP_bonus.PlayForward();
                                    TP_bonus.GetComponent<UISprite>().spriteName = GameManager.Instance.bonus[2];
                                    break;
                                case 3:
                                    bonusID = 0;
                                    TP_bonus.gameObject.SetActive(true);
                                    TP_bonus.gameObject.layer = 13;
                                    TP_bonus.transform.position = TP_pipe.transform.position;
                                    TP_bonus.from = TP_bonus.transform.localPosition;
                                    TP_bonus.PlayForward();
                                    TP_bonus.GetComponent<UISprite>().spriteName = GameManager.Instance.bonus[0];
                                    break;
                                case 4:
                                    bonusID = 2;
                                    TP_bonus.gameObject.SetActive(true);
                                    TP_bonus.gameObject.layer = 13;
                                    TP_bonus.transform.position = TP_pipe.transform.position;
                                    TP_bonus.from = TP_bonus.transform.localPosition;
                                    TP_bonus.PlayForward();
                                    TP_bonus.GetComponent<UISprite>().spriteName = GameManager.Instance.bonus[2];
                                    break;
                                case 5:
                                    bonusID = 0;
                                    TP_bonus.gameObject.SetActive(true);
                                    TP_bonus.gameObject.layer = 13;
                                    TP_bonus.transform.position = TP_pipe.transform.position;
                                    TP_bonus.from = TP_bonus.transform.localPosition;
                                    TP_bonus.PlayForward();
                                    TP_bonus.GetComponent<UISprite>().spriteName = GameManager.Instance.bonus[0];
                                    break;
                            }
                        }
                        else
                        {
                            // With the bonus cap reached, or on a failed roll, the pipe carries no
                            // bonus and its icon is hidden.
                            bonusID = -1;
                            TP_bonus.gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        bonusID = -1;
                        TP_bonus.gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Caches the rotation tween and the transform it moves, then parks the tween on the current
    /// angle: both endpoints equal that angle and the next target is 90 below it. The angle is
    /// truncated to an int, and a remainder of exactly 1 against 90 is trimmed, so 91 becomes 90
    /// and 271 becomes 270. eulerAngles.z is never negative, so the negative branch only matters in
    /// EndRotate, which applies the same rule to unwrapped values.
    /// </summary>
    public void InitRotateTween()
    {
        if (TR_pipe == null)
        {
            TR_pipe = GetComponentInChildren<TweenRotation>();
        }
        if (t_pipe == null)
        {
            t_pipe = TR_pipe.transform;
        }
        //On récupère la valeur essentielle
        i_pipeRotate = (int)(t_pipe.eulerAngles.z);
        int correction = 0;
        if (i_pipeRotate % 90 != 0)
        {
            if (i_pipeRotate % 90 > 0 && i_pipeRotate % 90 <= 1)
            {
                correction = -1;
            }
            else if (i_pipeRotate % 90 < 0 && i_pipeRotate % 90 >= -1)
            {
                correction = 1;
            }
        }
        i_pipeRotate += correction;
        TR_pipe.from = new Vector3(0, 0, i_pipeRotate);
        TR_pipe.to = new Vector3(0, 0, i_pipeRotate);
        i_targetRotate = i_pipeRotate - 90; //il doit toujour tourné vers la gauche (possiblement voir la droite)
    }

    void OnClick()
    {
        // Ignores the click while the loading overlay is visible, a turn is running, the game has
        // ended or is paused, the pipe is moving or falling, or s_pausePanel.isTuto is set. On
        // level 1 with a T in the first character of prefTuto.val only the start pipe turns, with
        // no time-scale check. On level 1 with an F, and on every other level, any pipe turns
        // while Time.timeScale is 1.
        if (GameManager.Instance.s_pausePanel.BGloading.GetComponent<UIPanel>().alpha == 0 && b_isRotate == false && GameManager.Instance.b_isEnd == false && GameManager.Instance.b_isPause == false && b_isMoving==false && b_isFalling == false && GameManager.Instance.s_pausePanel.isTuto==false)
        {
            if (SaveVar.Instance.prefTuto.val.Substring(0, 1) == "T" && b_isStartPipe && SaveVar.Instance.currentLevel == 1)
            {
                GameManager.Instance.sfxPipeRotate();
                Rotate();
            }
            else if (SaveVar.Instance.prefTuto.val.Substring(0, 1) == "F" && Time.timeScale == 1 && SaveVar.Instance.currentLevel == 1)
            {
                GameManager.Instance.sfxPipeRotate();
                Rotate();
            }
            else if (Time.timeScale == 1 && SaveVar.Instance.currentLevel != 1)
            {
                GameManager.Instance.sfxPipeRotate();
                Rotate();
            }
        }
    }

    /// <summary>
    /// Starts a 90-degree turn from the resting angle to the target. The tween is rewound first so
    /// it plays from its start on each click. Open sides and links are left as they are until
    /// EndRotate commits the new angle.
    /// </summary>
    void Rotate() //pipe rotation
    {
        b_isRotate = true;
        TR_pipe.ResetToBeginning();
        TR_pipe.from = new Vector3(0, 0, i_pipeRotate);
        TR_pipe.to = new Vector3(0, 0, i_targetRotate);
        TR_pipe.PlayForward();
    }

    /// <summary>
    /// With a click turn running, it forces the transform to the target angle and makes the target
    /// the new resting angle, with the remainder-of-one trim based on the previous resting angle.
    /// It sets the next target 90 lower, runs MajAngle to update open sides and links, and releases
    /// the lock. Example: resting 0 and target -90 become resting -90 and target -180; eulerAngles
    /// then reads 270, so MajAngle picks i_angle 1. Without a turn running it only rewinds the
    /// tween and snaps the transform back to the resting angle.
    /// </summary>
    public void EndRotate()
    {
        if(b_isRotate)
        {
            int correction = 0;
            t_pipe.eulerAngles = new Vector3(0, 0, i_targetRotate);
            if (i_pipeRotate % 90 != 0)
            {
                if (i_pipeRotate % 90 > 0 && i_pipeRotate % 90 <= 1)
                {
                    correction = -1;
                }
                else if (i_pipeRotate % 90 < 0 && i_pipeRotate % 90 >= -1)
                {
                    correction = 1;
                }
            }
            i_pipeRotate = i_targetRotate + correction;
            i_targetRotate = i_pipeRotate - 90; //il doit toujour tourné vers la gauche (possiblement voir la droite)
            MajAngle();
            b_isRotate = false; //tween rotation fin
        }
        else
        {
            TR_pipe.ResetToBeginning();
            int correction = 0;
            if (i_pipeRotate % 90 != 0)
            {
                if (i_pipeRotate % 90 > 0 && i_pipeRotate % 90 <= 1)
                {
                    correction = -1;
                }
                else if (i_pipeRotate % 90 < 0 && i_pipeRotate % 90 >= -1)
                {
                    correction = 1;
                }
            }
            i_pipeRotate += correction;
            t_pipe.eulerAngles = new Vector3(0, 0, i_pipeRotate);
        }
    }


    /// <summary>
    /// Coroutine that fills the pipe after the given number of seconds, but only if b_canWater is
    /// still set when the wait ends.
    /// </summary>
    private IEnumerator WaterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        if (b_canWater == true)
        {
            GoWater();
        }
    }

    /// <summary>
    /// Fills this pipe and settles everything that follows from it. It switches on the fill
    /// renderer with the GameManager texture for baseTextureID, the water speed and the start
    /// colour, then sets grow directions, may spawn smoke, sets the bar to 100, counts the pipe,
    /// saves any creature, scores in arcade mode, starts the gauges for the end pipe and clears
    /// b_canWater. The full bar and cleared flag take effect at once, so callers' checks skip this
    /// pipe from then on.
    /// </summary>
    public void GoWater()
    {
        filledRenderer.enabled = true;
        filledRenderer.atlasTextureBarGUID = GameManager.Instance.modele[baseTextureID].atlasTextureBarGUID;

        filledRenderer.effectSmoothChangeSpeed = GameManager.Instance.f_WaterSpeed;

        filledRenderer.textureBarColor = GameManager.Instance.c_startWaterColor;

        // A pipe connected to the start orients its own renderer. For each linked side that faces
        // an empty cell, water grows away from that side, turned by i_angle; for example, side 0
        // at i_angle 0 grows LeftToRight and at i_angle 1 BottomToTop. The smoke is placed half a
        // unit toward that edge.
        if (b_isConnectToStart == true)
        {
            if (go_voisins[0] == null && b_isLinked[0] == true)
            {
                particlePosition = new Vector3(-0.5f, 0f, 0f);
                int indexRotate = UnityEngine.Random.Range(0, 2);
                switch (indexRotate)
                {
                    case 0:
                        // Integer Random.Range excludes the top value, so the random tilt runs
                        // from -20 to 19 degrees.
                        particleRotation = new Vector3(90f, UnityEngine.Random.Range(-20, 20), 0f);
                        break;
                    case 1:
                        particleRotation = new Vector3(-90f, UnityEngine.Random.Range(-20, 20), 0f);
                        break;
                }
                if (i_angle == 0 && filledRenderer.growDirection != EnergyBarBase.GrowDirection.LeftToRight)
                {
                    filledRenderer.growDirection = EnergyBarBase.GrowDirection.LeftToRight;
                }
                if (i_angle == 1 && filledRenderer.growDirection != EnergyBarBase.GrowDirection.BottomToTop)
                {
                    filledRenderer.growDirection = EnergyBarBase.GrowDirection.BottomToTop;
                }
                if (i_angle == 2 && filledRenderer.growDirection != EnergyBarBase.GrowDirection.RightToLeft)
                {
                    filledRenderer.growDirection = EnergyBarBase.GrowDirection.RightToLeft;
                }
                if (i_angle == 3 && filledRenderer.growDirection != EnergyBarBase.GrowDirection.TopToBottom)
                {
                    filledRenderer.growDirection = EnergyBarBase.GrowDirection.TopToBottom;
                }
            }

            if (go_voisins[1] == null && b_isLinked[1] == true)
            {
                particlePosition = new Vector3(0f, 0.5f, 0f);
                int indexRotate = UnityEngine.Random.Range(0, 2);
                switch (indexRotate)
                {
                    case 0:
                        particleRotation = new Vector3(UnityEngine.Random.Range(-20, 20), 90f, 0f);
                        break;
                    case 1:
                        particleRotation = new Vector3(UnityEngine.Random.Range(-20, 20), -90f, 0f);
                        break;
                }
                if (i_angle == 0 && filledRenderer.growDirection != EnergyBarBase.GrowDirection.TopToBottom)
                {
                    filledRenderer.growDirection = EnergyBarBase.GrowDirection.TopToBottom;
                }
                if (i_angle == 1 && filledRenderer.growDirection != EnergyBarBase.GrowDirection.LeftToRight)
                {
                    filledRenderer.growDirection = EnergyBarBase.GrowDirection.LeftToRight;
                }
                if (i_angle == 2 && filledRenderer.growDirection != EnergyBarBase.GrowDirection.BottomToTop)
                {
                    filledRenderer.growDirection = EnergyBarBase.GrowDirection.BottomToTop;
                }
                if (i_angle == 3 && filledRenderer.growDirection != EnergyBarBase.GrowDirection.RightToLeft)
                {
                    filledRenderer.growDirection = EnergyBarBase.GrowDirection.RightToLeft;
                }

            }

            if (go_voisins[2] == null && b_isLinked[2] == true)
            {
                particlePosition = new Vector3(0.5f, 0f, 0f);
                int indexRotate = UnityEngine.Random.Range(0, 2);
                switch (indexRotate)
                {
                    case 0:
                        particleRotation = new Vector3(90f, UnityEngine.Random.Range(-20, 20), 0f);
                        break;
                    case 1:
                        particleRotation = new Vector3(-90f, UnityEngine.Random.Range(-20, 20), 0f);
                        break;
                }
                if (i_angle == 0 && filledRenderer.growDirection != EnergyBarBase.GrowDirection.RightToLeft)
                {
                    filledRenderer.growDirection = EnergyBarBase.GrowDirection.RightToLeft;
                }
                if (i_angle == 1 && filledRenderer.growDirection != EnergyBarBase.GrowDirection.TopToBottom)
                {
                    filledRenderer.growDirection = EnergyBarBase.GrowDirection.TopToBottom;
                }
                if (i_angle == 2 && filledRenderer.growDirection != EnergyBarBase.GrowDirection.LeftToRight)
                {
                    filledRenderer.growDirection = EnergyBarBase.GrowDirection.LeftToRight;
                }
                if (i_angle == 3 && filledRenderer.growDirection != EnergyBarBase.GrowDirection.BottomToTop)
                {
                    filledRenderer.growDirection = EnergyBarBase.GrowDirection.BottomToTop;
                }
            }

            if (go_voisins[3] == null && b_isLinked[3] == true)
            {
                particlePosition = new Vector3(0f, -0.5f, 0f);
                int indexRotate = UnityEngine.Random.Range(0, 2);
                switch (indexRotate)
                {
                    case 0:
                        particleRotation = new Vector3(UnityEngine.Random.Range(-20, 20), 90f, 0f);
                        break;
                    case 1:
                        particleRotation = new Vector3(UnityEngine.Random.Range(-20, 20), -90f, 0f);
                        break;
                }
                if (i_angle == 0 && filledRenderer.growDirection != EnergyBarBase.GrowDirection.BottomToTop)
                {
                    filledRenderer.growDirection = EnergyBarBase.GrowDirection.BottomToTop;
                }
                if (i_angle == 1 && filledRenderer.growDirection != EnergyBarBase.GrowDirection.RightToLeft)
                {
                    filledRenderer.growDirection = EnergyBarBase.GrowDirection.RightToLeft;
                }
                if (i_angle == 2 && filledRenderer.growDirection != EnergyBarBase.GrowDirection.TopToBottom)
                {
                    filledRenderer.growDirection = EnergyBarBase.GrowDirection.TopToBottom;
                }
                if (i_angle == 3 && filledRenderer.growDirection != EnergyBarBase.GrowDirection.LeftToRight)
                {
                    filledRenderer.growDirection = EnergyBarBase.GrowDirection.LeftToRight;
                }
            }
        }
        else
        {
            // Other pipes orient the pipes they will feed instead of themselves. For each linked
            // side whose pipe is still armed and not full, that pipe's renderer grows away from
            // this one, turned by its own i_angle; for example, a pipe on side 0 at i_angle 0
            // grows RightToLeft. A start-connected pipe does the same for its neighbours later, in
            // Delay_afterWater.
            if (go_voisins[0] != null && b_isLinked[0] == true
                && go_voisins[0].GetComponent<PipeScript>().b_canWater == true
                && go_voisins[0].GetComponentInChildren<EnergyBar>().valueCurrent != 100)
            {
                particlePosition = new Vector3(-0.5f, 0f, 0f);
                int indexRotate = UnityEngine.Random.Range(0, 2);
                switch (indexRotate)
                {
                    case 0:
                        particleRotation = new Vector3(90f, UnityEngine.Random.Range(-20, 20), 0f);
                        break;
                    case 1:
                        particleRotation = new Vector3(-90f, UnityEngine.Random.Range(-20, 20), 0f);
                        break;
                }
                if (go_voisins[0].GetComponent<PipeScript>().i_angle == 0 && go_voisins[0].GetComponentInChildren<FilledRenderer3D>().growDirection != EnergyBarBase.GrowDirection.RightToLeft)
                {
                    go_voisins[0].GetComponentInChildren<FilledRenderer3D>().growDirection = EnergyBarBase.GrowDirection.RightToLeft;
                }
                if (go_voisins[0].GetComponent<PipeScript>().i_angle == 1 && go_voisins[0].GetComponentInChildren<FilledRenderer3D>().growDirection != EnergyBarBase.GrowDirection.TopToBottom)
                {
                    go_voisins[0].GetComponentInChildren<FilledRenderer3D>().growDirection = EnergyBarBase.GrowDirection.TopToBottom;
                }
                if (go_voisins[0].GetComponent<PipeScript>().i_angle == 2 && go_voisins[0].GetComponentInChildren<FilledRenderer3D>().growDirection != EnergyBarBase.GrowDirection.LeftToRight)
                {
                    go_voisins[0].GetComponentInChildren<FilledRenderer3D>().growDirection = EnergyBarBase.GrowDirection.LeftToRight;
                }
                if (go_voisins[0].GetComponent<PipeScript>().i_angle == 3 && go_voisins[0].GetComponentInChildren<FilledRenderer3D>().growDirection != EnergyBarBase.GrowDirection.BottomToTop)
                {
                    go_voisins[0].GetComponentInChildren<FilledRenderer3D>().growDirection = EnergyBarBase.GrowDirection.BottomToTop;
                }
            }

            if (go_voisins[1] != null && b_isLinked[1] == true
                && go_voisins[1].GetComponent<PipeScript>().b_canWater == true
                && go_voisins[1].GetComponentInChildren<EnergyBar>().valueCurrent != 100)
            {
                particlePosition = new Vector3(0f, 0.5f, 0f);
                int indexRotate = UnityEngine.Random.Range(0, 2);
                switch (indexRotate)
                {
                    case 0:
                        particleRotation = new Vector3(UnityEngine.Random.Range(-20, 20), 90f, 0f);
                        break;
                    case 1:
                        particleRotation = new Vector3(UnityEngine.Random.Range(-20, 20), -90f, 0f);
                        break;
                }
                if (go_voisins[1].GetComponent<PipeScript>().i_angle == 0 && go_voisins[1].GetComponentInChildren<FilledRenderer3D>().growDirection != EnergyBarBase.GrowDirection.BottomToTop)
                {
                    go_voisins[1].GetComponentInChildren<FilledRenderer3D>().growDirection = EnergyBarBase.GrowDirection.BottomToTop;
                }
                if (go_voisins[1].GetComponent<PipeScript>().i_angle == 1 && go_voisins[1].GetComponentInChildren<FilledRenderer3D>().growDirection != EnergyBarBase.GrowDirection.RightToLeft)
                {
                    go_voisins[1].GetComponentInChildren<FilledRenderer3D>().growDirection = EnergyBarBase.GrowDirection.RightToLeft;
                }
                if (go_voisins[1].GetComponent<PipeScript>().i_angle == 2 && go_voisins[1].GetComponentInChildren<FilledRenderer3D>().growDirection != EnergyBarBase.GrowDirection.TopToBottom)
                {
                    go_voisins[1].GetComponentInChildren<FilledRenderer3D>().growDirection = EnergyBarBase.GrowDirection.TopToBottom;
                }
                if (go_voisins[1].GetComponent<PipeScript>().i_angle == 3 && go_voisins[1].GetComponentInChildren<FilledRenderer3D>().growDirection != EnergyBarBase.GrowDirection.LeftToRight)
                {
                    go_voisins[1].GetComponentInChildren<FilledRenderer3D>().growDirection = EnergyBarBase.GrowDirection.LeftToRight;
                }

            }

            if (go_voisins[2] != null && b_isLinked[2] == true
                && go_voisins[2].GetComponent<PipeScript>().b_canWater == true
                && go_voisins[2].GetComponentInChildren<EnergyBar>().valueCurrent != 100)
            {
                particlePosition = new Vector3(0.5f, 0f, 0f);
                int indexRotate = UnityEngine.Random.Range(0, 2);
                switch (indexRotate)
                {
                    case 0:
                        particleRotation = new Vector3(90f, UnityEngine.Random.Range(-20, 20), 0f);
                        break;
                    case 1:
                        particleRotation = new Vector3(-90f, UnityEngine.Random.Range(-20, 20), 0f);
                        break;
                }
                if (go_voisins[2].GetComponent<PipeScript>().i_angle == 0 && go_voisins[2].GetComponentInChildren<FilledRenderer3D>().growDirection != EnergyBarBase.GrowDirection.LeftToRight)
                {
                    go_voisins[2].GetComponentInChildren<FilledRenderer3D>().growDirection = EnergyBarBase.GrowDirection.LeftToRight;
                }
                if (go_voisins[2].GetComponent<PipeScript>().i_angle == 1 && go_voisins[2].GetComponentInChildren<FilledRenderer3D>().growDirection != EnergyBarBase.GrowDirection.BottomToTop)
                {
                    go_voisins[2].GetComponentInChildren<FilledRenderer3D>().growDirection = EnergyBarBase.GrowDirection.BottomToTop;
                }
                if (go_voisins[2].GetComponent<PipeScript>().i_angle == 2 && go_voisins[2].GetComponentInChildren<FilledRenderer3D>().growDirection != EnergyBarBase.GrowDirection.RightToLeft)
                {
                    go_voisins[2].GetComponentInChildren<FilledRenderer3D>().growDirection = EnergyBarBase.GrowDirection.RightToLeft;
                }
                if (go_voisins[2].GetComponent<PipeScript>().i_angle == 3 && go_voisins[2].GetComponentInChildren<FilledRenderer3D>().growDirection != EnergyBarBase.GrowDirection.TopToBottom)
                {
                    go_voisins[2].GetComponentInChildren<FilledRenderer3D>().growDirection = EnergyBarBase.GrowDirection.TopToBottom;
                }
            }

            if (go_voisins[3] != null && b_isLinked[3] == true
                && go_voisins[3].GetComponent<PipeScript>().b_canWater == true
                && go_voisins[3].GetComponentInChildren<EnergyBar>().valueCurrent != 100)
            {
                particlePosition = new Vector3(0f, -0.5f, 0f);
                int indexRotate = UnityEngine.Random.Range(0, 2);
                switch (indexRotate)
                {
                    case 0:
                        particleRotation = new Vector3(UnityEngine.Random.Range(-20, 20), 90f, 0f);
                        break;
                    case 1:
                        particleRotation = new Vector3(UnityEngine.Random.Range(-20, 20), -90f, 0f);
                        break;
                }
                if (go_voisins[3].GetComponent<PipeScript>().i_angle == 0 && go_voisins[3].GetComponentInChildren<FilledRenderer3D>().growDirection != EnergyBarBase.GrowDirection.TopToBottom)
                {
                    go_voisins[3].GetComponentInChildren<FilledRenderer3D>().growDirection = EnergyBarBase.GrowDirection.TopToBottom;
                }
                if (go_voisins[3].GetComponent<PipeScript>().i_angle == 1 && go_voisins[3].GetComponentInChildren<FilledRenderer3D>().growDirection != EnergyBarBase.GrowDirection.LeftToRight)
                {
                    go_voisins[3].GetComponentInChildren<FilledRenderer3D>().growDirection = EnergyBarBase.GrowDirection.LeftToRight;
                }
                if (go_voisins[3].GetComponent<PipeScript>().i_angle == 2 && go_voisins[3].GetComponentInChildren<FilledRenderer3D>().growDirection != EnergyBarBase.GrowDirection.BottomToTop)
                {
                    go_voisins[3].GetComponentInChildren<FilledRenderer3D>().growDirection = EnergyBarBase.GrowDirection.BottomToTop;
                }
                if (go_voisins[3].GetComponent<PipeScript>().i_angle == 3 && go_voisins[3].GetComponentInChildren<FilledRenderer3D>().growDirection != EnergyBarBase.GrowDirection.RightToLeft)
                {
                    go_voisins[3].GetComponentInChildren<FilledRenderer3D>().growDirection = EnergyBarBase.GrowDirection.RightToLeft;
                }
            }
        }
        // Range(0, 3) returns 0 to 2: one time in three there is no smoke. Otherwise a smoke
        // particle is spawned at the pipe, tinted with the water colour, and moved and turned by
        // the last side chosen above.
        int particleMax = 3;
        int indexParticle = UnityEngine.Random.Range(0, particleMax);
        switch (indexParticle)
        {
            case 0:
                break;
            case 1:
                currentParticle = Instantiate(particleSmoke, transform.position, transform.rotation) as GameObject;
                currentParticle.GetComponent<ParticleSystem>().startColor = filledRenderer.textureBarColor;
                currentParticle.transform.localPosition += particlePosition;
                currentParticle.transform.localEulerAngles = particleRotation;
                break;
            case 2:
                currentParticle = Instantiate(particleSmoke, transform.position, transform.rotation) as GameObject;
                currentParticle.GetComponent<ParticleSystem>().startColor = filledRenderer.textureBarColor;
                currentParticle.transform.localPosition += particlePosition;
                currentParticle.transform.localEulerAngles = particleRotation;
                break;
            default:
                break;
        }




        //ondestroy
        GameManager.Instance.l_ARCADE_allNeedToDestroy.Add(this.gameObject); //attention celui ci est détruit au retry


        // end_NumberPipe counts filled pipes. Delay_afterWater compares it with
        // end_NumberPipeInstant to decide whether water keeps spreading or the run ends.
        GameManager.Instance.end_NumberPipe += 1;
        // A full bar is what the callers' valueCurrent != 100 checks test, so from here no other
        // pipe calls GoWater on this one again.
        energyBar.valueCurrent = 100;
        // A creature pipe raises creatures_save and plays the sound for the first, second or third
        // save; later saves play nothing. The flag is cleared so a later fill cannot count the
        // same creature twice.
        if (b_containCreature)
        {
			UIManager.Instance.creatures_save += 1;
			switch (UIManager.Instance.creatures_save) {
			case 1:
				GameManager.Instance.sfxCreatureSaved (1);
				break;
			case 2:
				GameManager.Instance.sfxCreatureSaved (2);
				break;
			case 3:
				GameManager.Instance.sfxCreatureSaved (3);
				break;
			}
			
            b_containCreature = false;
        }

        if (LevelGenerator.Instance.isArcadeMode)
        {
            // Water clears a blocked pipe: the blocked count drops, the normal sprite for codes 0
            // to 2 comes back, and refDebouche plays when sounds are on. isBlockedPipe itself is
            // not cleared here, so InitGame keeps scoring the pipe 50.
            if(isBlockedPipe)
            {
                GameManager.Instance.arcade_numberBlockedPipes--;
                switch (baseTextureID)
                {
                    case 0:
                        SPR_pipe.spriteName = "pipe_straight";
                        break;
                    case 1:
                        SPR_pipe.spriteName = "pipe_cross";
                        break;
                    case 2:
                        SPR_pipe.spriteName = "pipe_curve";
                        break;
                }
                if (SaveVar.Instance.prefSounds.val) {
					SoundEventManager.I.Play(GameManager.Instance.refDebouche, 0f); 
				}
            }
            // The arcade score is added once per InitGame cycle as points times
            // currentCoefMultiplicator; for example, a curve worth 20 at multiplier 3 adds 60. The
            // score label only pulses when the multiplier is not 1.
            if (scoreChecked == false)
            {
                GameManager.Instance.score += points * GameManager.Instance.currentCoefMultiplicator;
                if (GameManager.Instance.currentCoefMultiplicator != 1)
                {
                    UIManager.Instance.score.GetComponent<TweenScale>().ResetToBeginning();
                    UIManager.Instance.score.GetComponent<TweenScale>().Play();
                }
                GameManager.Instance.label_Score.text = GameManager.Instance.ts_score.str + " : " + GameManager.Instance.score;
                scoreChecked = true;
            }
        }
        // The end pipe starts the left gauge unless that gauge has b_isStartGauge set. It starts
        // the right gauge only if that one is not a start gauge and its bottom bar is still empty.
        // Each gauge started gets currentGauge -1 before Remplissage. The right-gauge sound plays
        // only outside arcade mode with sounds on.
        if (b_isEndPipe)
        {
            if (GameManager.Instance.s_leftGauge.b_isStartGauge == false)
            {
                GameManager.Instance.s_leftGauge.currentGauge = -1;
                GameManager.Instance.s_leftGauge.Remplissage(GameManager.Instance.s_leftGauge.currentGauge);
            }
            if (GameManager.Instance.s_rightGauge.b_isStartGauge == false && GameManager.Instance.s_rightGauge.t_botGauge.GetComponent<EnergyBar>().valueCurrent == 0)
            {
                GameManager.Instance.s_rightGauge.currentGauge = -1;
                GameManager.Instance.s_rightGauge.Remplissage(GameManager.Instance.s_rightGauge.currentGauge);
                if (SaveVar.Instance.prefSounds.val && SaveVar.Instance.isArcadeMode==false) {
					SoundEventManager.I.Play(GameManager.Instance.refRightGaugeWater, 0f); 
				}
            }
        }
        if (b_canWater)
        {
            b_canWater = false;
        }

        // Water is passed on after one fill time, 1 divided by the renderer's smooth-change speed;
        // for example, a speed of 2 gives 0.5 seconds.
        StartCoroutine(Delay_afterWater(1 / filledRenderer.effectSmoothChangeSpeed));
    }
    /// <summary>
    /// Turns GameManager's end pipe on request from another pipe's RandomRotate. It does nothing
    /// unless needToRotate is set.
    /// </summary>
    public void ReCheck_Rotate()
	{
		if (needToRotate) {
			RandomRotate ();
		}
	}
    /// <summary>
    /// After the fill delay, this either passes water on or ends the run. While
    /// end_NumberPipeInstant is above 1 and differs from end_NumberPipe, each linked side whose
    /// pipe is armed and not full gets GoWater; a start-connected pipe first orients that pipe the
    /// way GoWater does for other pipes. When the counters match, the run ends. When
    /// end_NumberPipeInstant is 1 or less, nothing happens.
    /// </summary>
    private IEnumerator Delay_afterWater(float c_delay)
    {
        yield return new WaitForSeconds(c_delay);
        if (GameManager.Instance.end_NumberPipeInstant > 1 && GameManager.Instance.end_NumberPipeInstant != GameManager.Instance.end_NumberPipe)
        {
            if (go_voisins[0] != null && b_isLinked[0] == true
                && go_voisins[0].GetComponent<PipeScript>().b_canWater==true
                && go_voisins[0].GetComponentInChildren<EnergyBar>().valueCurrent != 100)
            {
                if(b_isConnectToStart==true)
                {
                    if (go_voisins[0].GetComponent<PipeScript>().i_angle == 0 && go_voisins[0].GetComponentInChildren<FilledRenderer3D>().growDirection != EnergyBarBase.GrowDirection.RightToLeft)
                    {
                        go_voisins[0].GetComponentInChildren<FilledRenderer3D>().growDirection = EnergyBarBase.GrowDirection.RightToLeft;
                    }
                    if (go_voisins[0].GetComponent<PipeScript>().i_angle == 1 && go_voisins[0].GetComponentInChildren<FilledRenderer3D>().growDirection != EnergyBarBase.GrowDirection.TopToBottom)
                    {
                        go_voisins[0].GetComponentInChildren<FilledRenderer3D>().growDirection = EnergyBarBase.GrowDirection.TopToBottom;
                    }
                    if (go_voisins[0].GetComponent<PipeScript>().i_angle == 2 && go_voisins[0].GetComponentInChildren<FilledRenderer3D>().growDirection != EnergyBarBase.GrowDirection.LeftToRight)
                    {
                        go_voisins[0].GetComponentInChildren<FilledRenderer3D>().growDirection = EnergyBarBase.GrowDirection.LeftToRight;
                    }
                    if (go_voisins[0].GetComponent<PipeScript>().i_angle == 3 && go_voisins[0].GetComponentInChildren<FilledRenderer3D>().growDirection != EnergyBarBase.GrowDirection.BottomToTop)
                    {
                        go_voisins[0].GetComponentInChildren<FilledRenderer3D>().growDirection = EnergyBarBase.GrowDirection.BottomToTop;
                    }
                }
                // GoWater fills the pipe it is called on right away, so if two pipes feed the same
                // pipe, the second finds it full and skips it.
                go_voisins[0].GetComponent<PipeScript>().GoWater();
            }

            if (go_voisins[1] != null && b_isLinked[1] == true
                && go_voisins[1].GetComponent<PipeScript>().b_canWater == true
                && go_voisins[1].GetComponentInChildren<EnergyBar>().valueCurrent != 100)
            {
                if (b_isConnectToStart == true)
                {
                    if (go_voisins[1].GetComponent<PipeScript>().i_angle == 0 && go_voisins[1].GetComponentInChildren<FilledRenderer3D>().growDirection != EnergyBarBase.GrowDirection.BottomToTop)
                    {
                        go_voisins[1].GetComponentInChildren<FilledRenderer3D>().growDirection = EnergyBarBase.GrowDirection.BottomToTop;
                    }
                    if (go_voisins[1].GetComponent<PipeScript>().i_angle == 1 && go_voisins[1].GetComponentInChildren<FilledRenderer3D>().growDirection != EnergyBarBase.GrowDirection.RightToLeft)
                    {
                        go_voisins[1].GetComponentInChildren<FilledRenderer3D>().growDirection = EnergyBarBase.GrowDirection.RightToLeft;
                    }
                    if (go_voisins[1].GetComponent<PipeScript>().i_angle == 2 && go_voisins[1].GetComponentInChildren<FilledRenderer3D>().growDirection != EnergyBarBase.GrowDirection.TopToBottom)
                    {
                        go_voisins[1].GetComponentInChildren<FilledRenderer3D>().growDirection = EnergyBarBase.GrowDirection.TopToBottom;
                    }
                    if (go_voisins[1].GetComponent<PipeScript>().i_angle == 3 && go_voisins[1].GetComponentInChildren<FilledRenderer3D>().growDirection != EnergyBarBase.GrowDirection.LeftToRight)
                    {
                        go_voisins[1].GetComponentInChildren<FilledRenderer3D>().growDirection = EnergyBarBase.GrowDirection.LeftToRight;
                    }
                }
                go_voisins[1].GetComponent<PipeScript>().GoWater();
            }

            if (go_voisins[2] != null && b_isLinked[2] == true 
                && go_voisins[2].GetComponent<PipeScript>().b_canWater == true
                && go_voisins[2].GetComponentInChildren<EnergyBar>().valueCurrent != 100)
            {
                if (b_isConnectToStart == true)
                {
                    if (go_voisins[2].GetComponent<PipeScript>().i_angle == 0 && go_voisins[2].GetComponentInChildren<FilledRenderer3D>().growDirection != EnergyBarBase.GrowDirection.LeftToRight)
                    {
                        go_voisins[2].GetComponentInChildren<FilledRenderer3D>().growDirection = EnergyBarBase.GrowDirection.LeftToRight;
                    }
                    if (go_voisins[2].GetComponent<PipeScript>().i_angle == 1 && go_voisins[2].GetComponentInChildren<FilledRenderer3D>().growDirection != EnergyBarBase.GrowDirection.BottomToTop)
                    {
                        go_voisins[2].GetComponentInChildren<FilledRenderer3D>().growDirection = EnergyBarBase.GrowDirection.BottomToTop;
                    }
                    if (go_voisins[2].GetComponent<PipeScript>().i_angle == 2 && go_voisins[2].GetComponentInChildren<FilledRenderer3D>().growDirection != EnergyBarBase.GrowDirection.RightToLeft)
                    {
                        go_voisins[2].GetComponentInChildren<FilledRenderer3D>().growDirection = EnergyBarBase.GrowDirection.RightToLeft;
                    }
                    if (go_voisins[2].GetComponent<PipeScript>().i_angle == 3 && go_voisins[2].GetComponentInChildren<FilledRenderer3D>().growDirection != EnergyBarBase.GrowDirection.TopToBottom)
                    {
                        go_voisins[2].GetComponentInChildren<FilledRenderer3D>().growDirection = EnergyBarBase.GrowDirection.TopToBottom;
                    }
                }
                go_voisins[2].GetComponent<PipeScript>().GoWater();
            }

            if (go_voisins[3] != null && b_isLinked[3] == true 
                && go_voisins[3].GetComponent<PipeScript>().b_canWater == true
                && go_voisins[3].GetComponentInChildren<EnergyBar>().valueCurrent != 100)
            {

                if (b_isConnectToStart == true)
                {
                    if (go_voisins[3].GetComponent<PipeScript>().i_angle == 0 && go_voisins[3].GetComponentInChildren<FilledRenderer3D>().growDirection != EnergyBarBase.GrowDirection.TopToBottom)
                    {
                        go_voisins[3].GetComponentInChildren<FilledRenderer3D>().growDirection = EnergyBarBase.GrowDirection.TopToBottom;
                    }
                    if (go_voisins[3].GetComponent<PipeScript>().i_angle == 1 && go_voisins[3].GetComponentInChildren<FilledRenderer3D>().growDirection != EnergyBarBase.GrowDirection.LeftToRight)
                    {
                        go_voisins[3].GetComponentInChildren<FilledRenderer3D>().growDirection = EnergyBarBase.GrowDirection.LeftToRight;
                    }
                    if (go_voisins[3].GetComponent<PipeScript>().i_angle == 2 && go_voisins[3].GetComponentInChildren<FilledRenderer3D>().growDirection != EnergyBarBase.GrowDirection.BottomToTop)
                    {
                        go_voisins[3].GetComponentInChildren<FilledRenderer3D>().growDirection = EnergyBarBase.GrowDirection.BottomToTop;
                    }
                    if (go_voisins[3].GetComponent<PipeScript>().i_angle == 3 && go_voisins[3].GetComponentInChildren<FilledRenderer3D>().growDirection != EnergyBarBase.GrowDirection.RightToLeft)
                    {
                        go_voisins[3].GetComponentInChildren<FilledRenderer3D>().growDirection = EnergyBarBase.GrowDirection.RightToLeft;
                    }
                }
                go_voisins[3].GetComponent<PipeScript>().GoWater();
            }
        }
        else if (GameManager.Instance.end_NumberPipeInstant > 1 && GameManager.Instance.end_NumberPipeInstant == GameManager.Instance.end_NumberPipe)
        {
            // With the counters equal, outside arcade mode the character plays its win and
            // End_DelayGJ starts after one fill time plus 3 seconds if any creature was saved, or
            // plus 1.75 seconds otherwise; at speed 1 with a saved creature that is 4 seconds.
            // Arcade mode calls ARCADE_GoDestroy instead. The water sound stops in both cases.
            if (!LevelGenerator.Instance.isArcadeMode)
            {
                float delay = 0;
                if (UIManager.Instance.creatures_save > 0)
                    delay = 3;
                else
                    delay = 1.75f;
				GameManager.Instance.characterSpine.Win();
			    StartCoroutine(GameManager.Instance.End_DelayGJ(1/ GetComponentInChildren<FilledRenderer3D>().effectSmoothChangeSpeed + delay));
            }
            else
            {
                GameManager.Instance.ARCADE_GoDestroy();
            }

			GameManager.Instance.sfxWater_Stop ();
        }
    }
   
}
