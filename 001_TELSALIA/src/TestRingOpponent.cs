/*
 * Test ring opponent with no behaviour beyond BasicRingOpponent's.
 */
using UnityEngine;
using DG.Tweening;

public class TestRingOpponent : BasicRingOpponent {
}
