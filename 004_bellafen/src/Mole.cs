/*
 * Drives a burrowing enemy that reacts to colliders matching reactRelation by pushing itself away
 * from them or by digging in and attacking. Update picks at most one reaction per frame. Defend
 * runs the burrow, then sideways thrusts each followed by Shoot, then Unearth. All coroutines
 * share the flags isBurrowed, isInTransition and isRetreating, and these make the public entry
 * points do nothing while a conflicting sequence is running. The mole can be killed only above
 * ground and can shoot only below it.
 */
using UnityEngine;
using System.Collections;
using Bellafen.Tweener;

[RequireComponent(typeof(ParticlePool))]
public class Mole : MonoBehaviour, IHurt {

    public string reactRelation;
    /// <summary>
    /// Used three ways: the wait before sinking, the wait after surfacing before new actions are
    /// allowed, and the cooldown at the end of a retreat.
    /// </summary>
    public float reactDelay = 0.5f;

    public float reactDistance;
    public float retreatDistance;

    public int numShots = 5;

    public float unearthJumpForce;
    public float shootUpForce;
    public float thrustForce;

    public GameObject burrowParticles;
    public GameObject unearthParticles;
    public GameObject shootParticles;
    public GameObject deathParticles;

    protected Transform visuals;
    protected ParticlePool particles;

    /// <summary>
    /// isBurrowed becomes true only when the sink tween ends and false only when the rise tween
    /// ends, while isInTransition covers the whole burrow or unearth sequence.
    /// </summary>
    protected bool isBurrowed;
    protected bool isInTransition;
    protected bool isRetreating;

    protected void Start() {

        visuals = transform.Find("Visuals");

        particles = GetComponent<ParticlePool>();

    }

    protected void Update() {

        Transform retreatObstruction = null;
        float retreatSqrDist = retreatDistance * retreatDistance;

        Transform reactTarget = null;
        float reactSqrDist = reactDistance * reactDistance;

        Collider[] cols = Physics.OverlapSphere(transform.position, Mathf.Max(retreatDistance, reactDistance));
        foreach (Collider c in cols) {

            if (!Relations.Is(c.gameObject, reactRelation))
                continue;

            // Distance is measured to the nearest point of the collider's bounding box, so a large
            // object counts as soon as the edge of its box is in range.
            Vector3 dist = c.ClosestPointOnBounds(transform.position) - transform.position;
            float sqrDist = dist.sqrMagnitude;

            // When several colliders qualify, the last one in the returned array is kept, not the
            // nearest.
            if (sqrDist <= retreatSqrDist)
                retreatObstruction = c.transform;

            if (sqrDist <= reactSqrDist)
                reactTarget = c.transform;

        }

        // Example: with reactDistance 3 and retreatDistance 6, a target 4 units away sets only
        // retreatObstruction and triggers Retreat. A target 2 units away sets both, and Defend
        // wins.
        if (reactTarget != null)
            Defend(reactTarget);
        else if (retreatObstruction != null)
            Retreat(retreatObstruction);

        if (Reference.Player)
            visuals.LookAt(Reference.Player.transform);

    }

    protected void OnCollisionEnter(Collision info) {
        // A hit from any body that has a Rigidbody starts Defend with no target, so its thrusts go
        // in random directions.
        if (info.rigidbody != null) {
            Defend();
        }
    }

    public HurtResponse ReceiveHurt(MonoBehaviour sender, HurtType hurtType) {

        // Above ground, every hurt kills the mole. While it is burrowed, including the rise until
        // its tween ends, hurts are ignored.
        if (!isBurrowed) {

            if (deathParticles != null)
                deathParticles.InstantiateAt(transform, Quaternion.identity);

            Destroy(gameObject);

            return HurtResponse.Physical | HurtResponse.Force | HurtResponse.ThrowAway;

        }

        return HurtResponse.None;

    }

    public void Retreat(Transform target) {

        if (isRetreating || isInTransition)
            return;

        StartCoroutine(RetreatCoroutine(target));

    }

    protected IEnumerator RetreatCoroutine(Transform target) {

        isRetreating = true;

        // Makes up to two sideways impulses half a second apart, each pushing away from the target
        // (random side if none) and scaled randomly to 90–110 percent. The loop stops early if the
        // mole becomes burrowed.
        for (int i=0; i<2 && !isBurrowed; i++) {

            Vector3 direction = new Vector3(MathExtensions.RandomSign, 0, 0);
            if (target != null) {
                direction.x = Mathf.Sign(transform.position.x - target.position.x);
            }

            rigidbody.AddForce(direction * thrustForce * Random.Range(0.9f, 1.1f), ForceMode.Impulse);

            yield return new WaitForSeconds(0.5f);

        }

        yield return new WaitForSeconds(reactDelay);

        isRetreating = false;

    }

    public void Defend(Transform target = null) {

        if (isBurrowed || isInTransition)
            return;

        StartCoroutine(DefendCoroutine(target));

    }

    protected IEnumerator DefendCoroutine(Transform target) {

        // Waits for the full burrow, reactDelay plus the one-second sink, so isBurrowed is already
        // true at the first Shoot.
        yield return StartCoroutine(BurrowCoroutine());

        yield return new WaitForSeconds(1);

        for (int i = 0; i <= numShots; i++) {

            Vector3 direction = new Vector3(MathExtensions.RandomSign, 0, 0);
            if (target != null) {
                // Unlike Retreat, the thrust here heads toward the target.
                direction.x = Mathf.Sign(target.position.x - transform.position.x);
            }

            rigidbody.AddForce(direction * thrustForce * Random.Range(0.9f, 1.1f), ForceMode.Impulse);
            yield return new WaitForSeconds(0.5f);

            Shoot();

        }

        yield return new WaitForSeconds(1);

        Unearth();

    }

    public void Burrow() {

        if (isBurrowed || isInTransition)
            return;

        StartCoroutine(BurrowCoroutine());

    }

    protected IEnumerator BurrowCoroutine() {

        isInTransition = true;

        yield return new WaitForSeconds(reactDelay);

        if (burrowParticles != null) {
            var effect = particles.Oneshot(burrowParticles);
            effect.transform.position = transform.position;
            effect.transform.rotation = Quaternion.identity;
        }

        // The layer is 14 while underground, and UnearthCoroutine sets it back to 0.
        this.gameObject.SetLayerRecursively(14);

        yield return Animate.On(visuals)
                        .Over(1)
                        .To("localPosition", new Vector3(0, -1.5f, 0))
                        .Ease(Easing.CircularIn)
                        .WaitForTweenDuration();

        isBurrowed = true;
        isInTransition = false;

    }

    public void Unearth() {

        if (!isBurrowed || isInTransition)
            return;

        StartCoroutine(UnearthCoroutine());

    }

    protected IEnumerator UnearthCoroutine() {

        isInTransition = true;

        if (unearthParticles != null) {
            var effect = particles.Oneshot(unearthParticles);
            effect.transform.position = transform.position;
            effect.transform.rotation = Quaternion.identity;
        }

        this.gameObject.SetLayerRecursively(0);

        rigidbody.AddForce(Vector3.up * unearthJumpForce, ForceMode.Impulse);

        yield return Animate.On(visuals)
                        .Over(1)
                        .To("localPosition", new Vector3(0, 0, 0))
                        .Ease(Easing.CircularOut)
                        .WaitForTweenDuration();

        // isInTransition stays set for another reactDelay after surfacing, so Defend and Burrow
        // cannot restart right away.
        isBurrowed = false;

        yield return new WaitForSeconds(reactDelay);

        isInTransition = false;

    }

    public void Shoot() {

        // Fires only when fully burrowed; calls made during a sink or a rise do nothing.
        if (!isBurrowed || isInTransition)
            return;

        if (shootParticles != null) {
            var effect = particles.Oneshot(shootParticles);
            effect.transform.position = transform.position;
            effect.transform.rotation = Quaternion.identity;
        }

        var cols = Physics.OverlapSphere(transform.position, 2f);
        foreach (Collider c in cols) {

            // Every collider within 2 units except the mole's own is hurt and, if it has a
            // Rigidbody, thrown upward.
            if (c == this.collider) continue;

            Hurt.Apply(this, c.gameObject, HurtType.Energy | HurtType.Dissolve | HurtType.Doomed | HurtType.Force);

            if (c.rigidbody) {
                c.rigidbody.AddForce(Vector3.up * shootUpForce, ForceMode.Impulse);
            }

        }

    }

}
