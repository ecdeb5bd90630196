/*
 * Draws and judges a hold note on the pad. The note is a head and a tail, each driven by its own
 * movement component, with a stretched frame and a tiled pattern drawn between them. setup places
 * both ends and sizes the sprites. The pad's per-frame updateNoteTime then moves both ends until
 * the head is hit, after which the head stays put and the tail is judged by whether the player is
 * still holding. Each holding or noteHit call resets _unholdingCount, so frames without one count
 * as a release. gradeGotFront and gradeGotBack record what has already been reported to the pad,
 * which lets destroy report misses for ends never judged before the note is returned to its pool.
 */
using UnityEngine;



public class CN_PadHold : MonoBehaviour, INote
{
    /// <summary>
    /// The setter wires both movement components back to this note. The head gets the asset itself
    /// and the tail gets its m_subNote, so a hold asset must carry a sub note for setup to read the
    /// tail's position.
    /// </summary>
    public CMapNoteAsset m_noteAsset
    {
        get { return this._noteAsset; }
        set
        {
            this._noteAsset = value;

            this._noteMovementFront.m_note = this;
            this._noteMovementBack.m_note = this;
            this._noteMovementFront.m_noteAsset = this._noteAsset;
            this._noteMovementBack.m_noteAsset = this._noteAsset.m_subNote;
        }
    }
    /// <summary>
    /// Only the head's movement is exposed; its pool object is the one Start subscribes to and
    /// destroy returns.
    /// </summary>
    public CNoteMovement m_noteMovement
    {
        get
        {
            return this._noteMovementFront;
        }
    }


    private CMapNoteAsset _noteAsset;

    public SpriteRenderer _frame1, _frame2, _frame3, _frame4;
    public SpriteRenderer _frame6, _frame7, _frame8, _frame9;
    public Transform _frameCenter;
    public Transform _pattern;
    public MeshRenderer _patternRend;
    public ParticleSystem particleEffect;
    public CNoteMovement _noteMovementFront, _noteMovementBack;
    private CMP_RegionPad _pad;
    private bool _slowMiss, _hit;
    private int _unholdingCount;
    private bool _fadeOut;
    private float _timer;

    /// <summary>
    /// Becomes false once the head has gone unhit more than MISS_TIME past its time.
    /// </summary>
    public bool m_noteDetection
    {
        get
        {
            return !this._slowMiss;
        }
    }


    /// <summary>
    /// NO means that end has not been reported to the pad yet; each judgement sets its end's field
    /// just before or after the matching pad call.
    /// </summary>
    private ENoteHitGrade gradeGotFront = ENoteHitGrade.NO;
    private ENoteHitGrade gradeGotBack = ENoteHitGrade.NO;

    /// <summary>
    /// The asset must be assigned first, because the tail's position is read through the back
    /// movement's asset. Lane x is position * 144 - 360, so position 0 gives -360 and position 5
    /// gives 360. Width w stretches the middle sprites to w*144-74 and moves the right caps to
    /// w*144-37, so width 2 gives a scale of 214 and a cap at 251.
    /// </summary>
    public void setup(CMP_RegionPad pad, CMapNoteAsset asset)
    {
        this.m_noteAsset = asset;
        this._pad = pad;
        this._noteMovementBack.m_startLoc.x = this._noteMovementBack.m_noteAsset.m_position * 144f - 360f;
        this._noteMovementBack.m_exitLoc.x = this._noteMovementBack.m_noteAsset.m_position * 144f - 360f;
        this._noteMovementBack.m_endLoc.x = this._noteMovementBack.m_noteAsset.m_position * 144f - 360f;
        this._frame8.transform.localScale = new Vector3(this._noteAsset.m_width*144f - 74, 1, 1);
        this._frame9.transform.localPosition = new Vector3(this._noteAsset.m_width*144f - 37, 0, 0);
        this._noteMovementFront.m_startLoc.x = this._noteMovementFront.m_noteAsset.m_position * 144f - 360f;
        this._noteMovementFront.m_exitLoc.x = this._noteMovementFront.m_noteAsset.m_position * 144f - 360f;
        this._noteMovementFront.m_endLoc.x = this._noteMovementFront.m_noteAsset.m_position * 144f - 360f;
        this._frame2.transform.localScale = new Vector3(this._noteAsset.m_width * 144f - 74, 1, 1);
        this._frame3.transform.localPosition = new Vector3(this._noteAsset.m_width * 144f - 37, 0, 0);
        this._frame6.transform.localPosition = new Vector3(this._noteAsset.m_width * 144f - 37, 0, 0);
        this._noteMovementFront.transform.localPosition = this._noteMovementFront.m_startLoc;
        this._noteMovementBack.transform.localPosition = this._noteMovementBack.m_startLoc;
        this._pattern.localScale = new Vector3(this._noteAsset.m_width * 144f - 37, 0, 1);
        // Draws the body once using the start positions just set, so the first frame already shows
        // the body at the right length.
        this.setLine();

        this._noteMovementFront.m_enterSpeed = pad.m_enterSpeed;
        this._noteMovementFront.m_exitSpeed = pad.m_exitSpeed;
        this._noteMovementBack.m_enterSpeed = pad.m_enterSpeed;
        this._noteMovementBack.m_exitSpeed = pad.m_exitSpeed;

        // Centres the particles at half the note's width and emits 15 per unit of width.
        this.particleEffect.transform.localPosition = new Vector3(this._noteAsset.m_width *144f / 2, 0, -150);
        this.particleEffect.transform.localScale = new Vector3(this._noteAsset.m_width / 2, 1, 1);
        this.particleEffect.emissionRate = 15 * this._noteAsset.m_width;
    }

    /// <summary>
    /// dist is the tail's y minus the head's y. Until the head is hit, the tail is pushed up to
    /// keep dist at least 68. After the hit this limit is dropped, so the body can shrink as the
    /// tail comes in.
    /// </summary>
    private void setLine()
    {
        float dist = this._noteMovementBack.transform.localPosition.y - this._noteMovementFront.transform.localPosition.y;

        if (!this._hit && dist < 68)
        {
            var pos = this._noteMovementBack.transform.localPosition;
            pos.y = this._noteMovementFront.transform.localPosition.y + 68;

            this._noteMovementBack.transform.localPosition = pos;
            dist = 68;
        }

        // The centre frame fills dist minus the 67.9 taken by the end pieces, never below zero.
        // dist 68 gives 0.1 and dist 200 gives 132.1.
        this._frameCenter.localScale = new Vector3(1, Mathf.Max(dist - 28 - 39.9f, 0), 1);
        var vec = this._pattern.localScale;
        vec.y = dist;
        this._pattern.localScale = vec;

        // The texture repeats once per 180 units of body length, and the offset shifts by the same
        // ratio.
        this._patternRend.material.mainTextureScale = new Vector2(1, dist / 180);
        this._patternRend.material.mainTextureOffset = new Vector2(0f, -dist / 180f);

    }

    void Start ()
    {
        // Pooled instances are reused, so restart must run on every spawn to clear the previous
        // judgement.
        this.m_noteMovement.m_poolObj.m_spawnedEvent += this.restart;
    }

    /// <summary>
    /// Clears the judgement, fade and colour state only. Positions and sizes come from the next
    /// setup call.
    /// </summary>
    void restart()
    {
        this.particleEffect.gameObject.SetActive(false);
        this.transform.localPosition = Vector3.zero;
        this.transform.localScale = Vector3.one;
        this._slowMiss = false;
        this._hit = false;
        this._unholdingCount = 0;

        this._fadeOut = false;
        this._timer = 0f;

        _frame1.color = Color.white;
        _frame2.color = Color.white;
        _frame3.color = Color.white;
        _frame4.color = Color.white;
        _frame6.color = Color.white;
        _frame7.color = Color.white;
        _frame8.color = Color.white;
        _frame9.color = Color.white;
        this._patternRend.material.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, 0.5f));

        this.gradeGotFront = ENoteHitGrade.NO;
        this.gradeGotBack = ENoteHitGrade.NO;
    }

    /// <summary>
    /// In autoplay, the head is judged perfect as soon as time reaches its time. The tail is judged
    /// perfect at its own time, and the hold counter stays at zero in between. After the head is
    /// scored, execution still falls through to the normal branches in the same frame.
    /// </summary>
    public void updateNoteTime(double time)
    {
        var tm = (float)time;

        if (this._pad.m_autoPlay)
        {
            if (!this._hit)
            {
                if (time >= this._noteMovementFront.m_noteAsset.m_time)
                {
                    this.gradeGotFront = ENoteHitGrade.PERFECT;
                    this._pad.notePerfect(this, this.m_noteAsset);
                    this._noteMovementFront.noteSetTime(this._noteMovementFront.m_noteAsset.m_time);
                    this._hit = true;

                    if (CGlobalMgr.SaveMgr.saveData.Setting.EnableEffect)
                    {
                        this.particleEffect.gameObject.SetActive(true);
                    }
                }
            }
            else
            {
                this._unholdingCount = 0;
                
                if (time >= this._noteMovementBack.m_noteAsset.m_time)
                {
                    this.gradeGotBack = ENoteHitGrade.PERFECT;
                    this._pad.notePerfect(this, this.m_noteAsset.m_subNote);
                    this.destroy();
                    return;
                }
            }
        }

        // Before the hit, both ends follow the song time.
        if (!this._hit)
        {
            this._noteMovementFront.noteSetTime(time);
            this._noteMovementBack.noteSetTime(time);
            this.setLine();

            // Once the note is more than half of MISS_TIME late, alpha is one minus the lateness
            // in seconds: 0.5 late gives 0.5. Otherwise alpha follows the entering time, 0 giving
            // 0.2 and 1 giving 1.0.
            if (this.m_noteAsset.m_time - time < -CMapPlayer.MISS_TIME * 0.5f)
            {
                float alpha = Mathf.Clamp(1 - (tm - this.m_noteAsset.m_time), 0, 1);
                var col = new Color(1, 1, 1, alpha);
                _frame1.color = col; _frame2.color = col; _frame3.color = col; _frame4.color = col;
                _frame6.color = col; _frame7.color = col; _frame8.color = col; _frame9.color = col;
                this._patternRend.material.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, 0.5f * col.a));
            }
            else
            {
                var col = new Color(1, 1, 1, 0.8f * Mathf.Sqrt(this.m_noteMovement.m_enteringTime) + 0.2f);
                _frame1.color = col; _frame2.color = col; _frame3.color = col; _frame4.color = col;
                _frame6.color = col; _frame7.color = col; _frame8.color = col; _frame9.color = col;
                this._patternRend.material.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, 0.5f * col.a));
            }

            // The prev comparison makes this fire once. A late head reports misses for both ends,
            // since the tail can no longer be held, and then starts the fade.
            if (!this._slowMiss)
            {
                var prev = this._slowMiss;

                if (this.m_noteAsset.m_time - time < -CMapPlayer.MISS_TIME)
                {
                    this._slowMiss = true;
                }


                if (prev != this._slowMiss)
                {
                    if(this.gradeGotFront != ENoteHitGrade.MISS)
                    {
                        this.gradeGotFront = ENoteHitGrade.MISS;
                        this._pad.noteMiss(this, this.m_noteAsset);
                    }

                    if (this.gradeGotBack != ENoteHitGrade.MISS)
                    {
                        this.gradeGotBack = ENoteHitGrade.MISS;
                        this._pad.noteMiss(this, this.m_noteAsset.m_subNote);
                    }

                    this._fadeOut = true;
                }
            }
        }

        else
        {
            // After the hit, only the tail moves; the head stays where noteSetTime pinned it at
            // its exact time.
            this._noteMovementBack.noteSetTime(time);
            this.setLine();

            this._patternRend.material.SetColor("_TintColor", new Color(0.5f, 0.8f, 0.5f, 0.5f));

            // Holding until the tail is within PREFECT_TIME of its time, or later, scores the tail
            // perfect.
            if (time - this._noteMovementBack.m_noteAsset.m_time > -CMapPlayer.PREFECT_TIME)
            {
                this.gradeGotBack = ENoteHitGrade.PERFECT;
                this._pad.notePerfect(this, this.m_noteAsset.m_subNote);
                this.destroy();
                return;
            }

            // A count above 1 means at least two frames passed with no holding or noteHit call. A
            // release close to the tail's time is then graded perfect or good rather than a miss.
            if (this._unholdingCount > 1)
            {
                if (Mathf.Abs(this._noteMovementBack.m_noteAsset.m_time - tm) < CMapPlayer.PREFECT_TIME)
                {
                    this._pad.notePerfect(this, this.m_noteAsset.m_subNote);
                    this.gradeGotBack = ENoteHitGrade.PERFECT;
                    this.destroy();
                    return;
                }
                else if (Mathf.Abs(this._noteMovementBack.m_noteAsset.m_time - tm) < CMapPlayer.GOOD_TIME)
                {
                    this._pad.noteGood(this, this.m_noteAsset.m_subNote);
                    this.gradeGotBack = ENoteHitGrade.GOOD;
                    this.destroy();
                    return;
                }
            }

            // The miss threshold is about a fifth of a second in frames: at 60 fps it is 12. The
            // return skips the counter increment and the exit check.
            if (this._unholdingCount > 1.0/Time.deltaTime/5 && Mathf.Abs(this._noteMovementBack.m_noteAsset.m_time - tm) > CMapPlayer.GOOD_TIME)
            {

                if (this.gradeGotBack != ENoteHitGrade.MISS)
                {
                    this.gradeGotBack = ENoteHitGrade.MISS;
                    this._pad.noteMiss(this, this.m_noteAsset.m_subNote);
                }

                this._fadeOut = true;
                return;
            }

            // Counts this frame as not held; a holding call before the next frame puts it back to
            // zero.
            this._unholdingCount++;
        }


        // A tail that leaves the screen ends the note, and destroy reports misses for any end
        // still unjudged.
        if (this._noteMovementBack.exited())
        {
            this.destroy();
        }
    }

    /// <summary>
    /// Each call keeps the tail counted as held for this frame.
    /// </summary>
    public void holding()
    {
        this._unholdingCount = 0;
    }

    /// <summary>
    /// Before the hit, only a touch that has just begun and carries a grade counts. Perfect and
    /// good pin the head at its exact time and return true. A miss reports the head and starts the
    /// fade without setting _hit, so destroy later reports the tail. Once hit, any touch only marks
    /// the note as held and returns false.
    /// </summary>
    public bool noteHit(Touch touch, ENoteHitGrade grade)
    {
        if (!this._hit)
        {
            if (grade == ENoteHitGrade.NO) return false;

            if (touch.phase == TouchPhase.Began)
            {
                if (grade == ENoteHitGrade.PERFECT)
                {
                    this._hit = true;
                    this.gradeGotFront = ENoteHitGrade.PERFECT;
                    this._noteMovementFront.noteSetTime(this._noteMovementFront.m_noteAsset.m_time);
                    this._pad.notePerfect(this, this.m_noteAsset);

                    if (CGlobalMgr.SaveMgr.saveData.Setting.EnableEffect)
                    {
                        this.particleEffect.gameObject.SetActive(true);
                    }

                    return true;
                }
                else if (grade == ENoteHitGrade.GOOD)
                {
                    this._hit = true;
                    this.gradeGotFront = ENoteHitGrade.GOOD;
                    this._noteMovementFront.noteSetTime(this._noteMovementFront.m_noteAsset.m_time);
                    this._pad.noteGood(this, this.m_noteAsset);

                    if (CGlobalMgr.SaveMgr.saveData.Setting.EnableEffect)
                    {
                        this.particleEffect.gameObject.SetActive(true);
                    }

                    return true;
                }
                else if (grade == ENoteHitGrade.MISS)
                {
                    this.gradeGotFront = ENoteHitGrade.MISS;
                    this._pad.noteMiss(this, this.m_noteAsset);
                    this._fadeOut = true;

                    return true;
                }
            }
        }

        else
        {
            this._unholdingCount = 0;
            return false;
        }

        return false;
    }

    /// <summary>
    /// Runs when either end is still NO. The MISS checks stop an end from being reported as missed
    /// twice.
    /// </summary>
    public void destroy()
    {
        if(this.gradeGotBack == ENoteHitGrade.NO || this.gradeGotFront == ENoteHitGrade.NO)
        {
            if (this.gradeGotFront != ENoteHitGrade.MISS)
            {
                this.gradeGotFront = ENoteHitGrade.MISS;
                this._pad.noteMiss(this, this.m_noteAsset);
            }

            if (this.gradeGotBack != ENoteHitGrade.MISS)
            {
                this.gradeGotBack = ENoteHitGrade.MISS;
                this._pad.noteMiss(this, this.m_noteAsset.m_subNote);
            }

        }

        // Unregisters from the pad before the object goes back to the pool for reuse.
        this._pad.removeH(this);
        this.m_noteMovement.m_poolObj.returnToPool();
    }

    /// <summary>
    /// The fade lowers alpha by 2 per second, so 0.25 s in gives 0.5 and the note is destroyed
    /// after 0.5 s. _fadeOut stays set until restart clears it on the next spawn.
    /// </summary>
    void Update()
    {
        if (this._fadeOut)
        {
            this._timer += 2 * Time.deltaTime;
            var alpha = 1 - this._timer;
            alpha = Mathf.Clamp01(alpha);
            this._frame1.color = new Color(1, 1, 1, alpha); this._frame2.color = new Color(1, 1, 1, alpha);
            this._frame3.color = new Color(1, 1, 1, alpha); this._frame4.color = new Color(1, 1, 1, alpha); this._frame6.color = new Color(1, 1, 1, alpha);
            this._frame7.color = new Color(1, 1, 1, alpha); this._frame8.color = new Color(1, 1, 1, alpha); this._frame9.color = new Color(1, 1, 1, alpha);
            this._patternRend.material.SetColor("_TintColor", new Color(0.5f, 0.5f, 0.5f, alpha * 0.5f));

            if (this._timer >= 1f)
            {
                this.destroy();
            }
        }
    }
}
