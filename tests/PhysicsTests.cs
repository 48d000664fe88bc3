/*
 * Unit tests for the shared Physics simulator, run one at a time under xUnit. Every test first
 * rebuilds the singleton's settings through Configure, which also rewinds the random sequence to
 * seed 0. It then calls one simulator method with hand-built vectors and checks the outputs
 * against worked values. Seed checks show how many random draws a step took: from 0 the sequence
 * reads 7, then 70070. The guide tests share one segment from the origin to x 10 at speed 100, so
 * each contact time is the distance travelled divided by 100.
 */
using PHYSICS;
using UnityEngine;
using Xunit;

// Physics.Instance is one shared simulator, so no two tests may run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PHYSICS.Tests
{
    /// <summary>
    /// Each test builds its whole setup through Configure, so no test depends on settings left on
    /// the singleton by another.
    /// </summary>
    public class PhysicsTests
    {
        // Radius 1, mass 1, g 10, drag 0.2, sleepv 0.1, sleepw 1; one fixed step is 0.02 s.
        private static Physics Configure(bool physicsSwitch = true, bool snooker = false, bool ai = false, int room = 0,
            bool switch2 = true, bool round = false, float radius = 1)
        {
            // Instance is one shared object, so every setting below is written again on each call.
            // Otherwise a flag set by an earlier test could carry over.
            Physics p = Physics.Instance;
            p.init1(round, physicsSwitch, snooker, ai, room, 0.2f, switch2);
            p.init2(0.02f, 0.01f, radius, radius * radius, 4 * radius * radius, 1, 10, 0.2f, 0.1f, 1, 0.1f * 0.1f, 1);
            p.constantphy = 10;
            p.rolldrag = 0.01f;
            p.rolldragy = 0.1f;
            p.slowrolldrag = 0.05f;
            p.slowrolldragy = 0.2f;
            Time.fixedDeltaTime = 0.02f;
            // Rewinding to seed 0 makes the seed checks exact. One draw moves the seed to 7 and a
            // second draw moves it to 70070.
            p.setSeed(0);
            return p;
        }

        /// <summary>
        /// Compares each component separately, each within the same tolerance.
        /// </summary>
        private static void Near(float x, float y, float z, Vector3 actual, float tolerance = 1e-3f)
        {
            Assert.Equal(x, actual.x, tolerance);
            Assert.Equal(y, actual.y, tolerance);
            Assert.Equal(z, actual.z, tolerance);
        }

        [Fact]
        public void SharedSequenceDrawsAndPeeks()
        {
            Physics p = Configure();
            p.setSeed(0);
            // getRandNow only peeks: two peeks agree and the seed stays 0. getRand returns the
            // same value and then advances the seed.
            float peek = p.getRandNow(0.9f, 1f);
            Assert.Equal(peek, p.getRandNow(0.9f, 1f));
            Assert.Equal(0L, p.getSeed());
            Assert.Equal(peek, p.getRand(0.9f, 1f));
            Assert.Equal(7L, p.getSeed());
            // After seed 7, an integer range gives 2 both as the peek and as the draw, so the seed
            // then reads 70070.
            Assert.Equal(2, p.getRandNow(0, 6));
            Assert.Equal(2, p.getRand(0, 6));
            Assert.Equal(70070L, p.getSeed());
        }

        [Fact]
        public void FixFloatKeepsFiveDigitsFlooredOrRounded()
        {
            Physics p = Configure();
            // Five significant digits, cut toward zero by default: 3.14159 becomes 3.1415 and
            // -3.14159 becomes -3.1415. 1234567 becomes 1234500, and 1e-7 becomes 0.
            Assert.Equal(3.1415f, p.FixFloat(3.14159f), 1e-6f);
            Assert.Equal(-3.1415f, p.FixFloat(-3.14159f), 1e-6f);
            Assert.Equal(1234500f, p.FixFloat(1234567f), 0.5f);
            Assert.Equal(0f, p.FixFloat(0.0000001f));
            p = Configure(round: true);
            // With round set, the fifth digit rounds instead, giving 3.1416.
            Assert.Equal(3.1416f, p.FixFloat(3.14159f), 1e-6f);
        }

        [Fact]
        public void ShotLaunchesAndSpinsTheCueBall()
        {
            Physics p = Configure();
            Vector3 v = Vector3.zero, w = Vector3.zero;
            // Cue (0, 2) points along x; hit 0.5 above and 0.3 to the side, extra spin 1 doubles it.
            p.Shot(10, 0.3f, 0.5f, 0, new Vector2(0, 2), ref v, ref w, 1);
            // Speed 10 goes entirely to x. The spin components are 15 and 25 rad/s written in
            // degrees: 15 × 180/π = 859.437 and 25 × 180/π = 1432.394.
            Near(10, 0, 0, v);
            Near(0, 859.437f, -1432.394f, w, 0.05f);
            p.Shot(10, 0, 0, 0.5f, new Vector2(1, 0), ref v, ref w, 0);
            // Elevated 0.5 rad at the centre: slower, and the cue's downward push spins the ball.
            Near(0, 0, 8.7758f, v);
            Near(686.727f, 0, 0, w, 0.05f);
        }

        [Fact]
        public void NormalPhysicsSlidesOneStepAndRecords()
        {
            Physics p = Configure();
            Vector3 pos = Vector3.zero, v = new Vector3(10, 0, 0), w = Vector3.zero;
            Transform transform = new Transform();
            int countTime = 0;
            Vector3[] lastW = new Vector3[3], lastV = new Vector3[3];
            Vector3[] position = new Vector3[2], V = new Vector3[2], W = new Vector3[2];
            p.NormalPhysics(ref pos, ref v, ref w, transform, ref countTime, ref lastW, ref lastV, ref position, ref V, ref W, 1);
            // Sliding friction takes 0.1396 off the speed in one step.
            Near(9.8604f, 0, 0, v);
            Near(0, 0, 19.8f, w);
            // The position moves by the new speed times dt: 9.8604 × 0.02 = 0.197208.
            Near(0.197208f, 0, 0, pos);
            // The transform is turned by the spin times dt, 19.8 × 0.02 = 0.396, on z with the
            // opposite sign.
            Near(0, 0, -0.396f, transform.rotated);
            // The record at index 1 holds the velocity from before the step, 10, not the damped
            // one.
            Near(10, 0, 0, V[1]);
            Near(10, 0, 0, lastV[0]);
            Assert.Equal(1, countTime);
        }

        [Fact]
        public void NormalPhysicsDampingBandsFollowPhysicsSwitch()
        {
            foreach (bool physicsSwitch in new[] { true, false })
            {
                Physics p = Configure(physicsSwitch: physicsSwitch);
                Vector3 pos = Vector3.zero, v = new Vector3(0.5f, 0, 0), w = new Vector3(0, 50, 0);
                int countTime = 0;
                Vector3[] lastW = new Vector3[3], lastV = new Vector3[3];
                Vector3[] position = new Vector3[1], V = new Vector3[1], W = new Vector3[1];
                // A null transform is passed here, so this path must run without one.
                p.NormalPhysics(ref pos, ref v, ref w, null, ref countTime, ref lastW, ref lastV, ref position, ref V, ref W, 0);
                // Slow ball with spin 20: switched on, the spin keeps it in the fast band.
                Assert.Equal(physicsSwitch ? 0.4554f : 0.437f, v.x, 1e-4f);
                Assert.Equal(physicsSwitch ? 44.55f : 38f, w.y, 1e-3f);
            }
        }

        [Fact]
        public void NormalPhysicsStopsAtRestAndOnFakeMotion()
        {
            Physics p = Configure();
            Vector3 pos = Vector3.zero, v = new Vector3(0.05f, 0, 0), w = Vector3.zero;
            int countTime = 0;
            Vector3[] lastW = new Vector3[3], lastV = new Vector3[3];
            Vector3[] position = new Vector3[1], V = new Vector3[1], W = new Vector3[1];
            p.NormalPhysics(ref pos, ref v, ref w, null, ref countTime, ref lastW, ref lastV, ref position, ref V, ref W, 0);
            // The speed falls below sleepv 0.1 and is set to zero. The ball still moves first:
            // 0.00095 is 0.0475 × 0.02.
            Near(0, 0, 0, v);
            Assert.Equal(0.00095f, pos.x, 1e-6f);
            Assert.Equal(1, countTime);

            // Velocity and spin flip back and forth: the ball is stopped where it stands.
            pos = Vector3.zero;
            v = new Vector3(0.03f, 0, 0);
            w = new Vector3(0, 7, -10);
            countTime = 0;
            // The last two recorded velocities point in opposite directions, which is the
            // oscillation this case sets up.
            lastV[1] = new Vector3(1, 0, 0);
            lastV[2] = new Vector3(-1, 0, 0);
            lastW[2] = new Vector3(0, 0, 5);
            p.NormalPhysics(ref pos, ref v, ref w, null, ref countTime, ref lastW, ref lastV, ref position, ref V, ref W, 0);
            Near(0, 0, 0, v);
            // Only the vertical spin survives the stop. The position is not advanced, and
            // countTime is not incremented.
            Near(0, 7, 0, w);
            Near(0, 0, 0, pos);
            Assert.Equal(0, countTime);
        }

        [Fact]
        public void AdvancePhysicsFollowsThePathAndRecords()
        {
            Physics p = Configure();
            int tAdvance = 0;
            Vector3 pos = Vector3.zero, v = new Vector3(10, 0, 0), w = Vector3.zero;
            Transform transform = new Transform();
            Vector3[] position = new Vector3[1], V = new Vector3[1], W = new Vector3[1];
            // tAdvance counts calls: it goes from 0 to 1, and the record at index 0 keeps the
            // velocity from before the step.
            p.AdvancePhysics(1, 2, 3, 0, 1, 0, ref tAdvance, new Vector3(-2, 0, 0), ref w, ref v, ref pos, transform,
                ref position, ref V, ref W, 0);
            Assert.Equal(1, tAdvance);
            Near(6, 0, 1, pos);
            Near(9.96f, 0, 0, v);
            Near(0, 0, 19.2f, w);
            // Rotation again equals spin times dt: 19.2 × 0.02 = 0.384.
            Near(0, 0, -0.384f, transform.rotated);
            Near(10, 0, 0, V[0]);
        }

        // Cushion along z = 0, running from (100, 0) to (0, 0) with the table on its right.
        private static bool HitCushion(Physics p, bool outer, ref Vector3 v, ref Vector3 w, out Vector3 pos)
        {
            pos = new Vector3(50, 0, 10);
            bool pengb = false;
            bool hit = p.Boundary(new Vector2(100, 0), new Vector2(0, 0), outer, ref pos, ref v, ref w, ref pengb);
            // The return value and the pengb flag must agree for every cushion hit.
            Assert.Equal(hit, pengb);
            return hit;
        }

        [Fact]
        public void BoundaryBouncesOffACushion()
        {
            Physics p = Configure();
            Vector3 v = new Vector3(0, 0, -500), w = Vector3.zero;
            Assert.True(HitCushion(p, true, ref v, ref w, out Vector3 pos));
            // The ball is placed one radius from the cushion. Its normal speed reverses and keeps
            // 0.9 of itself: 500 becomes 450.
            Near(50, 0, 1, pos);
            Near(0, 0, 450, v, 0.01f);
            // One bounce takes one random draw, moving the seed from 0 to 7.
            Assert.Equal(7L, p.getSeed());

            // A ball of radius 0.5 already 0.4 from the cushion is moved back out and bounces.
            p = Configure(radius: 0.5f);
            pos = new Vector3(50, 0, 0.4f);
            v = new Vector3(0, 0, -5);
            bool pengb = false;
            Assert.True(p.Boundary(new Vector2(100, 0), new Vector2(0, 0), true, ref pos, ref v, ref w, ref pengb));
            // The overlapping ball is pushed back to exactly its radius, 0.5, from the cushion.
            Near(50, 0, 0.5f, pos);
        }

        [Fact]
        public void BoundaryFrictionSnookerDrawAndSpinSwitch()
        {
            // Outer and inner cushions differ only in friction: 0.02 against 0.01.
            Physics p = Configure();
            Vector3 v = new Vector3(100, 0, -500), w = Vector3.zero;
            Assert.True(HitCushion(p, true, ref v, ref w, out _));
            // Along the cushion, speed 100 loses 20.9 on the outer cushion and 10.45 on the inner
            // one. That halving follows the two friction values passed to init2.
            Near(79.1f, 0, 450, v, 0.01f);
            Assert.Equal(2993.7f, w.y, 0.2f);
            p = Configure();
            v = new Vector3(100, 0, -500);
            w = Vector3.zero;
            Assert.True(HitCushion(p, false, ref v, ref w, out _));
            Near(89.55f, 0, 450, v, 0.01f);

            p = Configure(snooker: true);
            v = new Vector3(0, 0, -500);
            Assert.True(HitCushion(p, true, ref v, ref w, out _));
            // In snooker mode a bounce takes two draws, so the seed reaches 70070.
            Assert.Equal(70070L, p.getSeed());

            foreach (bool switch2 in new[] { true, false })
            {
                p = Configure(switch2: switch2);
                v = new Vector3(0, 0, -500);
                w = new Vector3(30, 0, 40);
                Assert.True(HitCushion(p, true, ref v, ref w, out _));
                // With switch2 off, the spin's x component is cleared by the bounce. The z spin of
                // 40 is kept either way.
                Near(switch2 ? 30 : 0, 0, 40, w);
            }
        }

        [Fact]
        public void CornerBouncesOffATip()
        {
            Physics p = Configure();
            Vector3 pos = Vector3.zero, v = new Vector3(100, 0, 0), w = Vector3.zero;
            bool pengj = false;
            Assert.True(p.Corner(ref v, ref w, ref pos, new Vector2(1.5f, 0), new Vector2(-1, 1), new Vector2(1, 1), ref pengj));
            Assert.True(pengj);
            // The ball stops at 0.495, which is 1.005 from the tip at 1.5: 0.005 short of touching
            // at radius 1. It then leaves at 0.9 of its speed, reversed.
            Near(0.495f, 0, 0, pos);
            Near(-90, 0, 0, v, 0.01f);
        }

        [Fact]
        public void BallCollideAdvancesToContactAndSharesSpeed()
        {
            Physics p = Configure();
            Vector3 pos1 = Vector3.zero, v1 = new Vector3(100, 0, 0), w1 = Vector3.zero;
            Vector3 pos2 = new Vector3(2.5f, 0, 0), v2 = Vector3.zero, w2 = Vector3.zero;
            Assert.True(p.BallCollide(ref pos1, ref v1, ref w1, ref pos2, ref v2, ref w2, true, false));
            // As at the tip, the moving ball stops at 0.495, 2.005 from the other centre. The
            // speeds 6 and 94 still add up to 100.
            Near(0.495f, 0, 0, pos1);
            Near(2.5f, 0, 0, pos2);
            Near(6, 0, 0, v1, 0.01f);
            Near(94, 0, 0, v2, 0.01f);
            Assert.Equal(7L, p.getSeed());
        }

        [Fact]
        public void BallCollidePushesOverlappingBallsApartSkewedOnFirstShot()
        {
            foreach (bool firstShot in new[] { false, true })
            {
                Physics p = Configure();
                p.setSeed(5);
                Vector3 pos1 = Vector3.zero, v1 = new Vector3(100, 0, 0), w1 = Vector3.zero;
                Vector3 pos2 = new Vector3(1, 0, 1), v2 = Vector3.zero, w2 = Vector3.zero;
                Assert.True(p.BallCollide(ref pos1, ref v1, ref w1, ref pos2, ref v2, ref w2, true, firstShot));
                if (firstShot)
                {
                    // On the first shot the push is uneven between x and z, and the seed ends at a
                    // different value.
                    Near(-0.186587f, 0, -0.233318f, pos1);
                    Near(1.186587f, 0, 1.233318f, pos2);
                    Assert.Equal(213449184L, p.getSeed());
                }
                else
                {
                    // Otherwise both balls move apart by the same amount along the diagonal centre
                    // line, from a gap of about 1.414 to about 2.012.
                    Near(-0.211249f, 0, -0.211249f, pos1);
                    Near(1.211249f, 0, 1.211249f, pos2);
                    Assert.Equal(50052L, p.getSeed());
                }
            }
        }

        [Fact]
        public void BallCollideThrowsOnlyWhereFlagsAllow()
        {
            // Throw is dropped only when ai is set, it is not myTurn, and room is 0. Room 2 throws
            // even against the AI.
            var cases = new (bool ai, bool myTurn, int room, bool thrown)[]
            {
                (false, false, 0, true), (true, false, 0, false), (true, true, 0, true), (true, false, 2, true)
            };
            foreach (var c in cases)
            {
                Physics p = Configure(ai: c.ai, room: c.room);
                Vector3 pos1 = Vector3.zero, v1 = new Vector3(100, 0, 0), w1 = new Vector3(0, 100, 0);
                Vector3 pos2 = new Vector3(2.5f, 0, 0), v2 = Vector3.zero, w2 = Vector3.zero;
                Assert.True(p.BallCollide(ref pos1, ref v1, ref w1, ref pos2, ref v2, ref w2, c.myTurn, false));
                // Side spin on the cue ball throws the object ball by 2/7 of the contact slip.
                Assert.Equal(c.thrown ? -0.49841f : 0f, v2.z, 1e-4f);
            }
        }

        [Fact]
        public void BallCollideDectectionKeepsTheEarliestBall()
        {
            Physics p = Configure();
            Vector3 white = Vector3.zero, v = new Vector3(100, 0, 0);
            bool pengball = false;
            int pid = -1;
            float collidetime = 1;
            // Contact comes at distance 2, reached at x 1.5, so the time is 1.5 / 100 = 0.015. The
            // starting collidetime of 1 is the upper bound.
            p.BallCollideDectection(white, v, new Vector3(3.5f, 0, 0), Vector3.zero, Vector3.zero, ref pengball, ref pid, ref collidetime, 1);
            Assert.True(pengball);
            Assert.Equal(1, pid);
            Assert.Equal(0.015f, collidetime, 1e-5f);
            // The ball at 2.5 is touched after 0.005, which is earlier, so it takes over. The ball
            // at z 5 stays more than 2 off the path and is ignored.
            p.BallCollideDectection(white, v, new Vector3(2.5f, 0, 0), Vector3.zero, Vector3.zero, ref pengball, ref pid, ref collidetime, 2);
            p.BallCollideDectection(white, v, new Vector3(0, 0, 5), Vector3.zero, Vector3.zero, ref pengball, ref pid, ref collidetime, 3);
            Assert.Equal(2, pid);
            Assert.Equal(0.005f, collidetime, 1e-5f);
        }

        [Fact]
        public void InHoleTellsABallBeyondTheMouth()
        {
            Physics p = Configure();
            Vector2 p1 = new Vector2(0, 0), p2 = new Vector2(0, 8), p3 = new Vector2(8, 0), p4 = new Vector2(8, 8);
            // The ball is read as (x, z) against the square of mouth corners: z 7 counts as
            // pocketed and z 2 does not.
            Assert.True(p.InHole(p1, p2, p3, p4, new Vector3(4, 0, 7)));
            Assert.False(p.InHole(p1, p2, p3, p4, new Vector3(4, 0, 2)));
        }

        [Fact]
        public void OntrackMovesAlongTheReturnTrack()
        {
            Physics p = Configure();
            p.Ontrack(50, 20, 2, new Vector3(10, 0, 30));
            // Spin is speed × 180 / 3.14 about the axis across the motion: 100 × 180 / 3.14 =
            // 5732.484.
            Near(100, 0, 0, p.vtrack);
            Near(0, 0, 5732.484f, p.wtrack, 0.01f);
            p.Ontrack(50, 20, 2, new Vector3(40, 0, 10));
            Near(0, 0, 100, p.vtrack);
            Near(-5732.484f, 0, 0, p.wtrack, 0.01f);
            p.Ontrack(50, 20, 2, new Vector3(55, 0, 18));
            // Past the bend the track speed is (200, 500), and the spins follow the same rule: 500
            // → 28662.42 and 200 → 11464.97.
            Near(200, 0, 500, p.vtrack);
            Near(-28662.42f, 0, 11464.97f, p.wtrack, 0.05f);
        }

        // A guide segment from the origin to (10, 0, 0) at speed 100 along x.
        private static Vector3[] Segment()
        {
            return new[] { Vector3.zero, new Vector3(10, 0, 0), Vector3.zero };
        }

        [Fact]
        public void GuideFindsTheFirstBallTipOrCushion()
        {
            Physics p = Configure();
            Vector3[] position = Segment(), V = { new Vector3(100, 0, 0) };
            bool pengball = false, pengball1 = false, pengcorner = false, pengout = false, pengin = false, penginhole = false;
            int pid = -1, cornerid = -1, nid = -1;
            float collidetime = 1;
            // The ball at 5 is met with centres 2 apart, at x 3, time 0.03. Both ball flags are
            // set.
            Assert.True(p.DetectionBall(new Vector3(5, 0, 0), position, V, 0, ref pengball, ref pengball1, ref pid, ref collidetime, 4));
            Assert.True(pengball && pengball1);
            Assert.Equal(4, pid);
            Assert.Equal(0.03f, collidetime, 1e-5f);
            Assert.True(p.DetectionCorner(new Vector2(3, 0), new Vector2(-1, 1), new Vector2(1, 1), 0, position, V,
                ref pengball, ref pengball1, ref pengcorner, ref pid, ref collidetime, 1, ref cornerid));
            // The tip at 3 is met at x 2, time 0.02. Being earlier, it replaces the ball hit and
            // clears pengball.
            Assert.True(pengcorner && !pengball);
            Assert.Equal(1, cornerid);
            Assert.Equal(0.02f, collidetime, 1e-5f);
            Assert.False(p.DetectionBoundary(position, V, 0, 2, new Vector2(2.5f, 10), new Vector2(2.5f, -10),
                ref pengball, ref pengball1, ref pengcorner, ref pengout, ref pengin, ref penginhole, ref pid, ref collidetime, ref nid));
            // The cushion at x 2.5 is met at x 1.5, time 0.015. Edge id 2 marks it as an outer
            // cushion.
            Assert.True(pengout && !pengcorner && !pengin);
            Assert.Equal(2, nid);
            Assert.Equal(0.015f, collidetime, 1e-5f);
        }

        [Fact]
        public void DetectionBoundaryReadsEdgeRanges()
        {
            Physics p = Configure();
            Vector3[] position = Segment(), V = { new Vector3(100, 0, 0) };
            foreach (int n in new[] { 7, 18 })
            {
                bool pengball = false, pengball1 = false, pengcorner = false, pengout = false, pengin = false, penginhole = false;
                int pid = -1, nid = -1;
                float collidetime = 1;
                Assert.False(p.DetectionBoundary(position, V, 0, n, new Vector2(2.5f, 10), new Vector2(2.5f, -10),
                    ref pengball, ref pengball1, ref pengcorner, ref pengout, ref pengin, ref penginhole, ref pid, ref collidetime, ref nid));
                // The same line read as id 7 sets pengin, and read as id 18 sets penginhole, both
                // at time 0.015.
                Assert.Equal(n == 7, pengin);
                Assert.Equal(n == 18, penginhole);
                Assert.False(pengout);
                Assert.Equal(0.015f, collidetime, 1e-5f);

                // A pocket line behind a ball already hit does not count.
                if (n == 18)
                {
                    pengball = true;
                    penginhole = false;
                    collidetime = 1;
                    Assert.True(p.DetectionBoundary(position, V, 0, n, new Vector2(2.5f, 10), new Vector2(2.5f, -10),
                        ref pengball, ref pengball1, ref pengcorner, ref pengout, ref pengin, ref penginhole, ref pid, ref collidetime, ref nid));
                    Assert.False(penginhole);
                    Assert.Equal(1f, collidetime);
                }
            }
        }

        [Fact]
        public void DetectionBoundaryFindsAnAngledCushion()
        {
            Physics p = Configure(radius: 2.86f);
            Vector3[] position = { new Vector3(10, 0, 10), new Vector3(80, 0, 80) }, V = { new Vector3(100, 0, 100) };
            bool pengball = false, pengball1 = false, pengcorner = false, pengout = false, pengin = false, penginhole = false;
            int pid = -1, nid = -1;
            float collidetime = 1;
            p.DetectionBoundary(position, V, 0, 7, new Vector2(0, 100), new Vector2(100, 0),
                ref pengball, ref pengball1, ref pengcorner, ref pengout, ref pengin, ref penginhole, ref pid, ref collidetime, ref nid);
            Assert.True(pengin);
            // The line x + z = 100 is reached when x + z = 100 − 2.86·√2 ≈ 95.955. That is 75.955
            // more at 200 per second, so t ≈ 0.3798.
            Assert.Equal(0.3798f, collidetime, 1e-3f);
        }

        [Fact]
        public void GuideLinesAfterTheFirstHit()
        {
            Physics p = Configure();
            Vector3[] position = Segment(), V = { new Vector3(100, 0, 0) }, W = { Vector3.zero };
            int ilast = 0;
            Vector2 colored = new Vector2(0, 0);
            float cosgama2 = 0;
            p.PengBall(position, V, W, new Vector3(5, 0, 0), Vector3.zero, Vector3.zero, 0, ref ilast, true, ref colored, ref cosgama2, 10);
            Assert.Equal(1, ilast);
            // The guide is cut at contact, x 3, and the next point, x 5, continues along the line
            // of centres. ilast names the contact index.
            Near(3, 0, 0, position[1]);
            Near(5, 0, 0, position[2]);
            Assert.Equal(90f, colored.x, 0.01f);
            Assert.Equal(6.2766f, cosgama2, 1e-4f);
            // Building guide lines takes no random draws; the seed stays 0.
            Assert.Equal(0L, p.getSeed());

            position = Segment();
            p.PengCorner(position, V, W, new Vector3(1.5f, 0, 0), 0, ref ilast, 10);
            // The tip at 1.5 is met at 0.5, and the path then runs back 5 units to -4.5.
            Near(0.5f, 0, 0, position[1]);
            Near(-4.5f, 0, 0, position[2]);

            position = Segment();
            p.PengBoundary(position, V, W, new Vector2(2.5f, 10), new Vector2(2.5f, -10), 0, ref ilast, 2, 10);
            // The cushion at 2.5 is met at 1.5, and the path then runs back 5 units to -3.5.
            Near(1.5f, 0, 0, position[1]);
            Near(-3.5f, 0, 0, position[2]);
        }
    }
}
