using System;
using UnityEngine;

/// <summary>
/// Swings the wheel pointer in response to wheel rotation. A kick first goes opposite to the
/// motion, then follows it.
/// </summary>
public class PointerAnimator : MonoBehaviorDrarorel {
    private bool isInDeviation = false;
    private float prevAngle = 0f;
    private int deviation = 0;

    public float MaxAngleEffects;

    public float Speed = 1f;
    private bool canReleased = true;
    public float DeviationMargin = 20f;

    public int SimplifiedDeviation { get; set; }

    public void Deviation(float angle) {
        if (SimplifiedDeviation != 0) {
            // In simplified mode the pointer only deflects when the angle's sign is opposite to
            // SimplifiedDeviation. Otherwise it stays at zero.
            SetRotZ(Mathf.Sign(angle) != -SimplifiedDeviation ? 0 : angle);
            return;
        }

        // An angle beyond MaxAngleEffects clears the recoil state, so the next small angle starts
        // a fresh kick.
        if (Mathf.Abs(angle) > MaxAngleEffects) {
            angle = 0;
            deviation = 0;
            prevAngle = 0;
            SetRotZ(angle);
            return;
        }

        if (deviation == 0) {
            // Первое срабатывание отдачи. Отклонись-ка в противоположную от первого движения сторону на чуть-чуть.
            float target = angle + DeviationMargin * Mathf.Sign(angle) * -1;
            // A sign flip since the last call counts as a side change only when a previous angle
            // exists (prevAngle is not zero).
            bool changedSide = prevAngle != 0 && Math.Sign(angle) * Math.Sign(prevAngle) == -1;
            if (changedSide) {
                // Если только что смахнули мышью чуть ходу, устанавливаем дефлекшн сразу же
                deviation = Math.Sign(angle - prevAngle);
            }
            else {
                SetRotZ(target);
            }
        }
        else {
            // Далее мы уже анимируем по-нормальному
            float target = angle + DeviationMargin * Mathf.Sign(angle);
            // Если, после того как колесо прошло максимальную отдачу, продолжилось в том же направлении, то берем в расчет смещение +- после отдачи.
            if (deviation != Math.Sign(angle - prevAngle) && deviation != Math.Sign(angle)) {
                deviation = 0; // Заряжаем отдачу повторно.
                SetRotZ(0); // Сразу сбрасываем отдачу...
            } else {
                SetRotZ(target);
            }
        }
        // Stored for the next call's side-change and direction tests.
        prevAngle = angle;
    }
}
