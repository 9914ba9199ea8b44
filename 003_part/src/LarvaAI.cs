/*
 * Drives a three-segment larva (head, middle and tail rigidbodies) that lies still until an
 * activation coroutine removes the joints between the segments, waits, sets awake and starts
 * Crawl. Update runs each frame to aim the crawl at the target's x position, flag excess speed and
 * decide which end segment leads. Crawl applies a timed series of impulses, rechecking the speed
 * flag and the blocked direction before each push, and every exit path starts Wait. Wait clears
 * the in-progress flag and, after a random delay, calls PrepareCrawl, which starts Crawl again
 * while awake. Die plays a staged death and then destroys this component.
 */
using System;
using System.Collections;
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;
[Serializable]
public class LarvaAI : MonoBehaviour
{
    public GameObject target;
    private float maxCrawlTime = 100f;
    /// <summary>
    /// When true, Update clears awake once middle is within 1 unit of the target on x, so the crawl
    /// loop stops at the next PrepareCrawl.
    /// </summary>
    private bool stopCrawlingAtTarget;
    /// <summary>
    /// When true and middle is within 1 unit of the target on x, Update reassigns target to the
    /// object named "Player", if one exists.
    /// </summary>
    public bool resetTargetAtTarget = true;
    /// <summary>
    /// If middle's speed is above this, toFastToCrawl is set and Crawl skips its pushes until the
    /// speed drops.
    /// </summary>
    private float maxSpeed = 6f;
    /// <summary>
    /// Holds -1, 0 or 1 as set by Block or Unblock, and is compared with crawlDirection. Since
    /// crawlDirection is only ever 1 or -1, a value of 0 blocks nothing.
    /// </summary>
    private float blockDirection;
    public GameObject head;
    public GameObject middle;
    public GameObject tail;
    public GameObject eye1;
    public GameObject eye2;
    public GameObject eye3;
    public GameObject eye4;
    public GameObject eye5;
    public GameObject animation1;
    public GameObject animation2;
    public float activateTriggerForceUp;
    public float activateTriggerForceRight;
    public float activateTriggerDelay = 2f;
    public float activateHurtForceUp;
    public float activateHurtForceRight;
    /// <summary>
    /// Compared against Random.Range(0, 50), so a value of 25 gives roughly a one-in-two chance of
    /// the extra move per crawl.
    /// </summary>
    private float chanceForSpecialMove = 25f;
    public GameObject larvaDead;
    public GameObject particlesDead;
    /// <summary>
    /// Set each frame by Update to whichever of head or tail is nearer the crawl direction. Both
    /// stay null until the first Update runs.
    /// </summary>
    private GameObject actualHead;
    private GameObject actualTail;
    private bool awake;
    private bool awakening;
    private bool alive = true;
    /// <summary>
    /// Holds 1 or -1 only, because Unity's Mathf.Sign returns 1 for zero, so a target at the same x
    /// counts as being to the right.
    /// </summary>
    private int crawlDirection = 1;
    /// <summary>
    /// Stays true while a Crawl cycle runs, so Update keeps the direction fixed until Wait clears
    /// it.
    /// </summary>
    private bool crawlMovementInProgress;
    private bool toFastToCrawl;
    /// <summary>
    /// Finds a target if none was assigned. After 0.5 s it makes middle non-kinematic so physics
    /// can move it.
    /// </summary>
    public virtual new IEnumerator Start()
    {
        if (!(bool)this.target)
            this.target = GameObject.Find("Player");
        yield return new WaitForSeconds(0.5f);
        this.middle.rigidbody.isKinematic = false;
    }
    public virtual new void Update()
    {
        if (this.stopCrawlingAtTarget && (bool)this.target && this.awake)
            if (!(Mathf.Abs(this.middle.transform.position.x - this.target.transform.position.x) >= 1f))
                this.awake = false;
        if (this.resetTargetAtTarget && (bool)this.target && this.awake)
            if (!(Mathf.Abs(this.middle.transform.position.x - this.target.transform.position.x) >= 1f) && (bool)GameObject.Find("Player"))
                this.target
                    = GameObject.Find("Player");
        // Recomputed every frame, so a push that is skipped for speed can happen again in the next
        // cycle once the larva slows.
        if (!(this.middle.rigidbody.velocity.magnitude <= this.maxSpeed))
            this.toFastToCrawl = true;
        else
            this.toFastToCrawl = false;
        if (!this.crawlMovementInProgress && (bool)this.target)
            this.crawlDirection = (int)Mathf.Sign(this.target.transform.position.x - this.middle.transform.position.x);
        // Example: crawlDirection 1, head.x 3, tail.x 1 gives head as the leading end. With head.x
        // 1 and tail.x 3 the roles swap, so the segment nearer the target gets the lifting
        // impulses.
        if (this.crawlDirection == 1 && this.head.transform.position.x > this.tail.transform.position.x || this.crawlDirection == -1 && !(this.head.transform.position.x
                >= this.tail.transform.position.x))
        {
            this.actualHead = this.head;
            this.actualTail = this.tail;
            // The return skips the swap below.
            return;
        }
        this.actualHead = this.tail;
        this.actualTail = this.head;
    }
    /// <summary>
    /// The awake and awakening guard makes repeat calls do nothing while a wake-up is pending or
    /// done. The joints are removed first, so the impulses move the segments freely.
    /// </summary>
    public virtual new IEnumerator Activate()
    {
        if (this.awake || this.awakening)
            yield break;
        this.awakening = true;
        if ((bool)this.head.GetComponent("HingeJoint"))
            UnityEngine.Object.Destroy(this.head.GetComponent("HingeJoint"));
        if ((bool)this.head.GetComponent("FixedJoint"))
            UnityEngine.Object.Destroy(this.head.GetComponent("FixedJoint"));
        if ((bool)this.middle.GetComponent("FixedJoint"))
            UnityEngine.Object.Destroy(this.middle.GetComponent("FixedJoint"));
        if ((bool)this.tail.GetComponent("FixedJoint"))
            UnityEngine.Object.Destroy(this.tail.GetComponent("FixedJoint"));
        this.middle.rigidbody.AddForce(Vector3.up * this.activateTriggerForceUp, ForceMode.Impulse);
        this.middle.rigidbody.AddForce(Vector3.right * this.activateTriggerForceRight, ForceMode.Impulse);
        yield return new WaitForSeconds(this.activateTriggerDelay);
        // Rechecked after the delay because another activation path or Die may have set awake and
        // started Crawl during the wait, and a second Crawl loop would run in parallel.
        if (!this.awake)
        {
            this.awake = true;
            this.StartCoroutine_Auto(this.Crawl());
        }
        this.awakening = false;
    }
    /// <summary>
    /// Lifts the leading end, then the trailing end, then the leading end again, before removing
    /// the joints. It relies on actualHead and actualTail having been set by Update.
    /// </summary>
    public virtual new IEnumerator ActivateByTouch()
    {
        if (this.awake || this.awakening)
            yield break;
        this.awakening = true;
        this.actualHead.rigidbody.AddForce(Vector3.up * 4f, ForceMode.Impulse);
        yield return new WaitForSeconds(0.3f);
        this.actualTail.rigidbody.AddForce(Vector3.up * 2f, ForceMode.Impulse);
        yield return new WaitForSeconds(1.2f);
        this.actualHead.rigidbody.AddForce(Vector3.up * 3f, ForceMode.Impulse);
        if ((bool)this.head.GetComponent("HingeJoint"))
            UnityEngine.Object.Destroy(this.head.GetComponent("HingeJoint"));
        if ((bool)this.head.GetComponent("FixedJoint"))
            UnityEngine.Object.Destroy(this.head.GetComponent("FixedJoint"));
        if ((bool)this.middle.GetComponent("FixedJoint"))
            UnityEngine.Object.Destroy(this.middle.GetComponent("FixedJoint"));
        if ((bool)this.tail.GetComponent("FixedJoint"))
            UnityEngine.Object.Destroy(this.tail.GetComponent("FixedJoint"));
        yield return new WaitForSeconds(2);
        if (!this.awake)
        {
            this.awake = true;
            this.StartCoroutine_Auto(this.Crawl());
        }
        this.awakening = false;
    }
    /// <summary>
    /// Unlike the other activations, this one does not check or set awakening, so it can overlap a
    /// pending Activate. The awake recheck after the delay keeps that overlap from starting a
    /// second Crawl.
    /// </summary>
    public virtual new IEnumerator ActivateByHurt(HurtType hurtType)
    {
        if (this.awake)
            yield break;
        if ((bool)this.head.GetComponent("HingeJoint"))
            UnityEngine.Object.Destroy(this.head.GetComponent("HingeJoint"));
        if ((bool)this.head.GetComponent("FixedJoint"))
            UnityEngine.Object.Destroy(this.head.GetComponent("FixedJoint"));
        if ((bool)this.middle.GetComponent("FixedJoint"))
            UnityEngine.Object.Destroy(this.middle.GetComponent("FixedJoint"));
        if ((bool)this.tail.GetComponent("FixedJoint"))
            UnityEngine.Object.Destroy(this.tail.GetComponent("FixedJoint"));
        // The wake-up delay depends on the hurt type: Generic waits 1 s, Thermal 6 s and any other
        // type 3 s.
        if (hurtType == HurtType.Generic)
            yield return new WaitForSeconds(1);
        else if (hurtType == HurtType.Thermal)
            yield return new WaitForSeconds(6);
        else
            yield return new WaitForSeconds(3);
        if (!this.awake)
        {
            this.awake = true;
            this.StartCoroutine_Auto(this.Crawl());
        }
    }
    /// <summary>
    /// Clearing the flag first lets Update retarget during the pause of 1 to 2 s.
    /// </summary>
    public virtual IEnumerator Wait()
    {
        this.crawlMovementInProgress = false;
        yield return new WaitForSeconds(1 + UnityEngine.Random.Range(0f, 1f));
        this.PrepareCrawl();
    }
    
    /// <summary>
    /// Gating on awake is what ends the loop once awake is cleared. The current cycle still
    /// finishes.
    /// </summary>
    public virtual void PrepareCrawl()
    {
        if (this.awake)
            this.StartCoroutine_Auto(this.Crawl());
    }
    
    /// <summary>
    /// One crawl step: the body lifts, then middle is pushed down and forward, then the leading end
    /// is thrown forward. An optional special move follows.
    /// </summary>
    public virtual IEnumerator Crawl()
    {
        this.crawlMovementInProgress = true;
        var sourceA = Sound.Play(this, "CrawlA", 1, 1);
        sourceA.SetPosition(this.middle.transform.position);
        // Before each phase the larva must be slow enough and its direction not blocked. Otherwise
        // it falls back to Wait and yield break ends this cycle.
        if (!this.toFastToCrawl && this.blockDirection != this.crawlDirection)
        {
            this.middle.rigidbody.AddForce(Vector3.up * 3f, ForceMode.Impulse);
            this.actualHead.rigidbody.AddForce(Vector3.up * 10f, ForceMode.Impulse);
        }
        else
        {
            this.StartCoroutine_Auto(this.Wait());
            yield break;
        }
        yield return new WaitForSeconds(0.3f);
        if (!this.toFastToCrawl && this.blockDirection != this.crawlDirection)
        {
            this.middle.rigidbody.AddForce(Vector3.up * (-5), ForceMode.Impulse);
            this.middle.rigidbody.AddForce(Vector3.right * 5 * this.crawlDirection, ForceMode.Impulse);
        }
        else
        {
            this.StartCoroutine_Auto(this.Wait());
            yield break;
        }
        yield return new WaitForSeconds(0.2f);
        var sourceB = Sound.Play(this, "CrawlB", 1, 1);
        sourceB.SetPosition(this.middle.transform.position);
        if (!this.toFastToCrawl && this.blockDirection != this.crawlDirection)
        {
            this.actualHead.rigidbody.AddForce(Vector3.up * 3f, ForceMode.Impulse);
            this.actualHead.rigidbody.AddForce(Vector3.right * 15 * this.crawlDirection, ForceMode.Impulse);
        }
        else
        {
            this.StartCoroutine_Auto(this.Wait());
            yield break;
        }
        // Example: a roll of 12.3 is below 25, so after 0.5 s the special move is tried.
        if (!(UnityEngine.Random.Range(0f, 50f) >= this.chanceForSpecialMove))
        {
            yield return new WaitForSeconds(0.5f);
            if (!this.toFastToCrawl && this.blockDirection != this.crawlDirection)
            {
                // Branches on whether the leading end sits above the trailing end.
                if (!(this.actualHead.transform.position.y <= this.actualTail.transform.position.y))
                    if (!(UnityEngine.Random.Range(0f, 100f) >= 100))
                    {
                        this.middle.rigidbody.AddForce(Vector3.right * (-10) * this.crawlDirection, ForceMode.Impulse);
                        yield return new WaitForSeconds(0.3f);
                        this.middle.rigidbody.AddForce(Vector3.right * 15 * this.crawlDirection, ForceMode.Impulse);
                        this.actualHead.rigidbody.AddForce(Vector3.right * 15 * this.crawlDirection, ForceMode.Impulse);
                        this.actualHead.rigidbody.AddForce(Vector3.up * 15, ForceMode.Impulse);
                        yield return new WaitForSeconds(0.5f);
                        this.actualHead.rigidbody.AddForce(Vector3.right * 10 * this.crawlDirection, ForceMode.Impulse);
                    }
                    else
                    {
                        yield return new WaitForSeconds(0.5f);
                        this.middle.rigidbody.AddForce(Vector3.up * 15, ForceMode.Impulse);
                        this.actualHead.rigidbody.AddForce(Vector3.right * 10 * this.crawlDirection, ForceMode.Impulse);
                        this.actualHead.rigidbody.AddForce(Vector3.up * 15, ForceMode.Impulse);
                    }
                else if (!(this.actualHead.transform.position.y >= this.actualTail.transform.position.y + 0.5f))
                    if (!(UnityEngine.Random.Range(0f, 100f) >= 0))
                    {
                        this.middle.rigidbody.AddForce(Vector3.right * (-10) * this.crawlDirection, ForceMode.Impulse);
                        yield return new WaitForSeconds(0.3f);
                        this.middle.rigidbody.AddForce(Vector3.right * 10 * this.crawlDirection, ForceMode.Impulse);
                        this.actualHead.rigidbody.AddForce(Vector3.right * 5 * this.crawlDirection, ForceMode.Impulse);
                        this.actualHead.rigidbody.AddForce(Vector3.up * 15, ForceMode.Impulse);
                        yield return new WaitForSeconds(0.5f);
                        this.actualHead.rigidbody.AddForce(Vector3.right * 10 * this.crawlDirection, ForceMode.Impulse);
                        yield return new WaitForSeconds(0.5f);
                        this.actualTail.rigidbody.AddForce(Vector3.right * 5 * this.crawlDirection, ForceMode.Impulse);
                        this.actualTail.rigidbody.AddForce(Vector3.up * 10, ForceMode.Impulse);
                    }
                    else
                    {
                        this.actualTail.rigidbody.AddForce(Vector3.right * 5 * this.crawlDirection, ForceMode.Impulse);
                        this.actualTail.rigidbody.AddForce(Vector3.up * 10, ForceMode.Impulse);
                    }
                // This extra sound plays only when the special move branch ran.
                var sourceC = Sound.Play(this, "CrawlA", 1, 1);
                sourceC.SetPosition(this.middle.transform.position);
                yield return new WaitForSeconds(1);
            }
        }
        // Starting Wait instead of looping here returns control to the frame, so Update can
        // refresh the direction and the leading end between steps.
        this.StartCoroutine_Auto(this.Wait());
    }
    
    /// <summary>
    /// Direction should be 1 or -1 to match crawlDirection. Crawling that way stops until Unblock
    /// is called, while the other way stays free.
    /// </summary>
    public virtual void Block(float direction)
    {
        Debug.Log(RuntimeServices.op_Addition("blockDirection = ", direction));
        this.blockDirection = direction;
    }
    
    public virtual void Unblock()
    {
        Debug.Log("blockDirection = 0");
        this.blockDirection = 0;
    }
    
    /// <summary>
    /// The particles spawn before the alive check, so every call creates them.
    /// </summary>
    public virtual IEnumerator Die()
    {
        GameObject deadParticles = (GameObject)UnityEngine.Object.Instantiate(this.particlesDead, this.transform.position, this.transform.rotation);
        deadParticles.transform.position = this.middle.transform.position;
        if (!this.alive)
            yield break;
        // A sleeping larva is woken so the Crawl loop runs alongside the death throes.
        if (!this.awake)
        {
            this.awake = true;
            this.StartCoroutine_Auto(this.Crawl());
        }
        // Lifts both ends and pushes the middle down for a final spasm.
        this.actualHead.rigidbody.AddForce(Vector3.up * 5, ForceMode.Impulse);
        this.middle.rigidbody.AddForce(Vector3.up * (-10), ForceMode.Impulse);
        this.actualTail.rigidbody.AddForce(Vector3.up * 5, ForceMode.Impulse);
        if ((bool)this.eye1)
            this.eye1.renderer.enabled = false;
        yield return new WaitForSeconds(0.5f);
        if ((bool)this.eye3)
            this.eye3.renderer.enabled = false;
        yield return new WaitForSeconds(1.5f);
        var sourceDie = Sound.Play(this, "Die", 1, 1);
        sourceDie.SetPosition(this.middle.transform.position);
        yield return new WaitForSeconds(0.8f);
        if ((bool)this.eye2)
            this.eye2.renderer.enabled = false;
        if ((bool)this.eye4)
            this.eye4.renderer.enabled = false;
        if ((bool)this.eye5)
            this.eye5.renderer.enabled = false;
        if ((bool)this.animation1)
            ((Animation)this.animation1.GetComponent(typeof(Animation))).animation.Stop();
        if ((bool)this.animation2)
            ((Animation)this.animation2.GetComponent(typeof(Animation))).animation.Stop();
        // Destroying only this component stops the coroutines it started, including the Crawl and
        // Wait loop. The segment objects and their rigidbodies remain in the scene.
        UnityEngine.Object.Destroy(this);
    }
}
