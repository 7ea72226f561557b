/*
 * An enemy that stays still, waits, then shows a pulsing warning line aimed at the player that
 * grows over the warning duration, and finally dashes in the last aimed direction until it reaches
 * a field border or its maximum distance, where it destroys itself. Play starts one coroutine that
 * runs wait, warning and charge in that order. The coroutine and Update share the hasCharged and
 * isCharging flags and the chargeDirection field. Every self-destruct goes through DestroyEnemy,
 * which resets the flag, the animator bool and the warning sprite before calling Die(false).
 */
using JalreTor.Enemy.States;
using JalreTor.Extensions;
using JalreTor.Pool;
using System.Collections;
using TMPro;
using UnityEngine;

namespace JalreTor.Enemy
{
    public class ChargeAndDieEnemyBehavior : EnemyBehavior
    {
        private static readonly int IS_CHARGING_HASH = Animator.StringToHash("IsCharging");

        [SerializeField] Animator animator;
        [SerializeField] Vector2 fenceOffset;

        [Header("Charge")]
        [SerializeField] SpriteRenderer chargeWarningSprite;
        [SerializeField] float warningDistance;
        [SerializeField] Color warningColor;
        [SerializeField] float initialWaitTime;
        [SerializeField] float chargeWarningDuration;
        [SerializeField] float chargeSpeed;
        [SerializeField] float maxChargeDistance;

        private Vector2 chargeDirection;
        private bool hasCharged = false;
        private bool isCharging = false;

        protected override void Awake()
        {
            base.Awake();

            IsMoving = false;

            // İşaret sprite'unu hazırla
            if (chargeWarningSprite != null)
            {
                chargeWarningSprite.color = warningColor;
                chargeWarningSprite.drawMode = SpriteDrawMode.Tiled;
                // The width is fixed at 0.4 and the height starts at zero, so the warning has no
                // length until ShowChargeWarning grows its Y size.
                chargeWarningSprite.size = new Vector2(0.4f, 0f);
                chargeWarningSprite.gameObject.SetActive(false);
            }
        }

        public override void Play()
        {
            base.Play();
            StartCoroutine(ChargeAndDieCoroutine());
        }

        private IEnumerator ChargeAndDieCoroutine()
        {
            yield return new WaitForSeconds(initialWaitTime);

            yield return ShowChargeWarning();

            yield return ExecuteCharge();
        }

        private IEnumerator ShowChargeWarning()
        {
            if (chargeWarningSprite != null)
            {
                chargeWarningSprite.gameObject.SetActive(true);
            }

            float time = 0f;
            // This fallback only holds if the loop never runs, for example when
            // chargeWarningDuration is zero or less.
            chargeDirection = Vector2.up; // default

            while (time < chargeWarningDuration)
            {
                time += Time.deltaTime;
                // The direction is recomputed every frame, so the warning follows the player; the
                // value from the last warning frame becomes the locked charge direction.
                chargeDirection = (PlayerBehavior.CenterPosition - transform.position.XY()).normalized;

                if (chargeWarningSprite != null)
                {
                    chargeWarningSprite.transform.rotation = Quaternion.FromToRotation(Vector2.up, chargeDirection);

                    float progress = (time / chargeWarningDuration);
                    // The length grows linearly: with warningDistance 6, halfway through the
                    // duration the height is 3. On the final frame time can overshoot, so the
                    // height may slightly exceed warningDistance.
                    chargeWarningSprite.size = chargeWarningSprite.size.SetY(progress * warningDistance);

                    // Alpha swings between 0 and 1 at 10 radians per second, which is a period of
                    // about 0.63 seconds.
                    float pulseValue = 0.5f + 0.5f * Mathf.Sin(time * 10f);
                    Color newColor = chargeWarningSprite.color;
                    newColor.a = pulseValue;
                    chargeWarningSprite.color = newColor;
                }

                UpdateSpriteDirection();
                yield return null;
            }

            if (chargeWarningSprite != null)
            {
                chargeWarningSprite.gameObject.SetActive(false);
            }
        }

        private IEnumerator ExecuteCharge()
        {
            hasCharged = true;
            isCharging = true;

            if (animator != null)
            {
                animator.SetBool(IS_CHARGING_HASH, true);
            }

            float time = 0f;
            float traveledDistance = 0f;

            // The time cap equals the ideal travel time, for example 10 / 20 = 0.5 seconds. The
            // IsAlive check ends the loop if the enemy was killed mid-charge.
            while (time < (maxChargeDistance / chargeSpeed) && IsAlive)
            {
                time += Time.deltaTime;

                float movementAmount = chargeSpeed * Time.deltaTime;
                Vector2 newPos = transform.position.XY() + chargeDirection * movementAmount;

                // The next position is checked before the move, so the enemy is destroyed without
                // ever being placed outside the fence.
                if (StageController.FieldManager.ValidatePosition(newPos, fenceOffset, true))
                {
                    transform.position = newPos;
                    traveledDistance += movementAmount;
                }
                else
                {
                    // border have touched, destroy enemy
                    DestroyEnemy();
                    yield break;
                }

                // Distance only grows by accepted steps, so this can end the charge before the
                // time cap when frames are uneven.
                if (traveledDistance >= maxChargeDistance)
                {
                    break;
                }

                yield return null;
            }

            // This guard avoids a second Die call when the enemy was already killed during the
            // charge.
            if (IsAlive)
            {
                DestroyEnemy();
            }
        }

        private void DestroyEnemy()
        {
            isCharging = false;

            if (animator != null)
            {
                animator.SetBool(IS_CHARGING_HASH, false);
            }

            if (chargeWarningSprite != null)
            {
                chargeWarningSprite.gameObject.SetActive(false);
            }

            Die(false);
        }

        private void UpdateSpriteDirection()
        {
            // flip the sprite based on charge direction
            if (scaleCoroutine == null || !scaleCoroutine.IsActive)
            {
                Vector3 scale = transform.localScale;

                // The sprite flips only when the signs disagree; a direction with x exactly zero
                // leaves the facing unchanged.
                if ((chargeDirection.x > 0 && scale.x < 0) ||
                    (chargeDirection.x < 0 && scale.x > 0))
                {
                    scale.x *= -1;
                    transform.localScale = scale;
                }
            }
        }

        protected override void Die(bool flash)
        {
            // Hiding the warning here covers deaths from any path, including being killed while
            // the warning is still showing.
            if (chargeWarningSprite != null)
            {
                chargeWarningSprite.gameObject.SetActive(false);
            }
            base.Die(flash);
        }

        private void Update()
        {
            if (hasCharged && isCharging && IsAlive)
            {
                Vector2 currentPos = transform.position.XY();

                // This per-frame check runs beside the charge loop's own check and catches the
                // current position being outside the fence.
                if (!StageController.FieldManager.ValidatePosition(currentPos, fenceOffset, true))
                {
                    DestroyEnemy();
                }
            }
        }

        // gizmo for debugging
        private void OnDrawGizmosSelected()
        {
            if (hasCharged)
            {
                Gizmos.color = Color.red;
                // The red line shows the full possible charge path from the current position.
                Gizmos.DrawLine(transform.position, transform.position + (Vector3)chargeDirection * maxChargeDistance);
            }

            if (chargeWarningSprite != null && chargeWarningSprite.gameObject.activeInHierarchy)
            {
                Gizmos.color = Color.yellow;
                Gizmos.DrawLine(transform.position, transform.position + (Vector3)chargeDirection * warningDistance);
            }
        }
    }
}
