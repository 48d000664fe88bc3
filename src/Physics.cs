/*
 * Simulates billiard ball motion for a Unity table game. One shared Physics instance is configured
 * through init1 and init2 before use. It integrates each ball's rolling and sliding per fixed
 * step, resolves hits with cushion edges, cushion corners and other balls, and predicts the aiming
 * guide segments. A collision splits velocity and spin into normal and tangential parts in the
 * contact frame, applies a random restitution and a friction impulse capped at two sevenths of the
 * contact slip, then rotates back. Draws come from a seeded linear congruential generator, so a
 * shared seed reproduces them, and with Physics_Switch off many intermediate values pass through
 * FixFloat.
 */
using UnityEngine;

namespace PHYSICS
{
    public class Physics
    {
        /// <summary>
        /// Shared threshold compared both against squared lengths (step displacement, relative
        /// speed) and against plain magnitudes (slip speeds, the zero cut in FixFloat).
        /// </summary>
        private float eps = 0.000001f;
        /// <summary>
        /// Makes FixFloat round to the nearest digit instead of flooring.
        /// </summary>
        private bool Round_Switch;
        /// <summary>
        /// When false, many steps pass vectors, times and impulses through FixFloat, and Corner
        /// divides its friction by 2·10^8; when true, values stay full floats and NormalPhysics
        /// picks its damping from both speed and spin.
        /// </summary>
        private bool Physics_Switch;
        /// <summary>
        /// Enables the speed-dependent cushion friction factor and the friction-driven change of
        /// the edge-axis spin at cushions and corners; it also flips the sign given to w.x when the
        /// normal spin is read there.
        /// </summary>
        private bool Physics_Switch2;
        /// <summary>
        /// When set, Boundary draws a second restitution value that replaces the first, advancing
        /// the shared generator one extra step per cushion hit.
        /// </summary>
        private bool TypeIsSnooker;//斯诺克
        /// <summary>
        /// Decides in BallCollide and PengBall whether ball-to-ball friction acts: with PlayWithAi
        /// set, it is skipped unless IsMyTurn is true or RoomID is 1 or 2.
        /// </summary>
        private bool PlayWithAi;
        private int RoomID;
        /// <summary>
        /// Cushion friction coefficients: Boundary uses miubian when Out is true and miuinbian
        /// otherwise, PengBoundary chooses by edge index, and corners use their mean.
        /// </summary>
        private float miubian, miuinbian;
        /// <summary>
        /// Stored as given, not derived: r_2 is compared with squared distances from a center to an
        /// edge or corner, d_2 with squared center-to-center distances, and 25·d_2 is the squared
        /// range beyond which collisions are not examined.
        /// </summary>
        private float radius, r_2, d_2;
        private float mass;
        private float g;
        /// <summary>
        /// NormalPhysics builds its sliding friction force as mass·g·drag, directed against the
        /// contact-point slip.
        /// </summary>
        private float drag;
        /// <summary>
        /// Sleep limits; only the squared forms are compared, scaled by factors such as 1, 2, 3 and
        /// 100 depending on the test.
        /// </summary>
        private float sleepv, sleepw, sqrSleepv, sqrSleepw;
        private float Miu;
        float Tempf;
        float Tempf2;
        /// <summary>
        /// Scratch values for the contact-time quadratics, overwritten by every detection and Peng
        /// call, so they hold nothing useful between calls.
        /// </summary>
        public float tempf;
        public float tempf1;
        public float tempf2;
        public float tempf3;
        private static Physics _instance = null;
        /// <summary>
        /// Lazily created single instance; all callers share its configuration, random state and
        /// scratch fields, and the methods read the damping settings back through it.
        /// </summary>
        public static Physics Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Physics();
                }
                return _instance;
            }
        }


        #region 摄像机方向需要修改使用

        /// <summary>
        /// Couples a force to a spin change per step: force z drives spin x and force x drives spin
        /// z, in AdvancePhysics and NormalPhysics.
        /// </summary>
        public float constantphy;
        public float rolldrag;//偷自己加的阻力,模拟摩擦力。
        public float rolldragy;
        /// <summary>
        /// NormalPhysics switches to the slow variants as motion nears the sleep limits; the y
        /// variants add damping to vertical spin on top of the general factor.
        /// </summary>
        public float slowrolldrag;
        public float slowrolldragy;

        #endregion

        /// <summary>
        /// Generator state, kept in [0, mol) as long as the seed is; getRand advances it, while
        /// getRandNow only computes the next value into tempRandNow.
        /// </summary>
        private long randNow = 0;
        private int mol = 1000000007;
        private long tempRandNow = 0;

        /// <summary>
        /// z component of the 2D cross product: its sign tells on which side of v1 the vector v2
        /// lies, and its magnitude is the parallelogram area used for point-to-line distances.
        /// </summary>
        private float CrossV22(Vector2 v1, Vector2 v2)
        {
            return v1.x * v2.y - v1.y * v2.x;
        }

        #region 初始化
        /// <summary>
        /// Must run before any simulation call, since the flags it stores select rounding,
        /// fixed-point and physics variants throughout the class.
        /// </summary>
        public void init1(bool Round_Switch, bool Physics_Switch, bool TypeIsSnooker, bool PlaywithAi, int RoomID,float Miu, bool Physics_Switch2)
        {
            this.Round_Switch = Round_Switch;
            this.Physics_Switch = Physics_Switch;
            this.Physics_Switch2 = Physics_Switch2;
            this.TypeIsSnooker = TypeIsSnooker;
            this.PlayWithAi = PlaywithAi;
            this.RoomID = RoomID;
            this.Miu = Miu;
        }
        /// <summary>
        /// Nothing is derived here, so the squared values r_2, d_2, sqrSleepv and sqrSleepw are
        /// used exactly as the caller passes them.
        /// </summary>
        public void init2(float miubian, float miuinbian, float radius, float r_2, float d_2, float mass, float g, float drag, float sleepv, float sleepw, float sqrSleepv, float sqrSleepw)
        {
            this.miubian = miubian;
            this.miuinbian = miuinbian;
            this.radius = radius;

            this.r_2 = r_2;
            this.d_2 = d_2;
            this.mass = mass;
            this.g = g;
            this.drag = drag;
            this.sleepv = sleepv;
            this.sleepw = sleepw;

            this.sqrSleepv = sqrSleepv;
            this.sqrSleepw = sqrSleepw;
        }

        #endregion

        #region 获取随机数
        public void rand()
        {
            // Linear congruential step: from seed 0 the state goes to 7, then 10009·7 + 7 = 70070.
            // While the state stays below mol the product fits easily in a long, and a negative
            // seed keeps giving negative states because C# % keeps the dividend's sign.
            randNow = (10009 * randNow + 7) % mol;
        }
        public float getRand(float min, float max)
        {
            rand();
            // Maps the new state onto [min, max): state 70070 with min 0.9 and max 1 gives 0.9 +
            // 70070·0.1/1000000007 ≈ 0.900007.
            return randNow * (max - min) / mol + min;
        }
        /// <summary>
        /// 有些必须要后面固定的随机数，需要在一开始先生成
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        public float getRandNow(float min, float max)
        {
            // Same next state as rand, but stored in tempRandNow, so randNow stays put and the
            // next getRand with the same bounds returns this same value.
            tempRandNow = (10009 * randNow + 7) % mol;
            return tempRandNow * (max - min) / mol + min;
        }
        public int getRand(int min, int max)
        {
            rand();
            // max is exclusive and must differ from min, because equal bounds make the modulus
            // zero and throw; state 70070 with min 0 and max 6 gives 70070 % 6 = 2.
            return (int)(randNow % (max - min) + min);
        }
        public int getRandNow(int min, int max)
        {
            tempRandNow = (10009 * randNow + 7) % mol;
            return (int)(tempRandNow % (max - min) + min);
        }

        /// <summary>
        /// Setting the same seed reproduces the same sequence of restitution draws and break
        /// jitter.
        /// </summary>
        public void setSeed(long p)
        {
            randNow = p;
        }
        public long getSeed()
        {
            return randNow;
        }

        #endregion

    #region 固定小数点
        /// <summary>
        /// Keeps five significant digits so that clients with slightly different float results land
        /// on the same value. The magnitude is scaled into [10000, 100000), then floored (or
        /// rounded when Round_Switch is set), then scaled back. Example: 3.14159 → 31415.9 × 0.0001
        /// → 3.1415, or 3.1416 when rounding. Example: 1234567 → 12345.67 × 100 → 1234500. Any |f|
        /// below eps returns 0. The sign is restored through scale.
        /// </summary>
        public float FixFloat(float f)
        {
            float scale = 1;
            if (f < 0)
            {
                scale = -1;
                f = -f;
            }
            if (f < eps) return 0;
            while (f >= 100000)
            {
                scale *= 10;
                f /= 10;
            }
            while (f < 10000)
            {
                scale /= 10;
                f *= 10;
            }
            if (Round_Switch) return Mathf.RoundToInt(f) * scale;
            else return Mathf.FloorToInt(f) * scale;
        }
        #endregion

        #region 设置主球状态
        //求轨迹布球
        public void AdvancePhysics(float ax, float bx, float cx, float az, float bz, float cz,
                               ref int t_advance, Vector3 f_advance, ref Vector3 w, ref Vector3 v, ref Vector3 PhysicsPosition, Transform transform,
                               ref Vector3[] position, ref Vector3[] V, ref Vector3[] W, int i)
        {
            // Records the state before the step at index i, so the arrays need at least i + 1
            // entries and entry i holds where the ball was, not where it goes.
            position[i] = PhysicsPosition;
            V[i] = v;
            W[i] = w;
            // Incremented before use, so the first call evaluates the quadratics at 1. Position
            // follows x = ax·t² + bx·t + cx rather than integrating v: with ax 0, bx 2 and cx 1,
            // the third call puts x at 7.
            t_advance++;
            //更新位置	
            PhysicsPosition.x = ax * t_advance * t_advance + bx * t_advance + cx;
            PhysicsPosition.z = az * t_advance * t_advance + bz * t_advance + cz;
            //更新速度
            v += f_advance * Time.fixedDeltaTime;
            //更新角度
            w += new Vector3(f_advance.z * constantphy, 0, -f_advance.x * constantphy);
            // Spin gets the force-driven change, then loses four times rolldrag per call: with
            // rolldrag 0.01 it keeps 96% each step.
            w *= 1 - 4 * rolldrag;
            if (transform != null)
            {
                // Visual only: Rotate takes degrees, so w is in degrees per second; a null
                // transform just skips the rotation.
                transform.Rotate(new Vector3(w.x, -w.y, -w.z) * Time.fixedDeltaTime, Space.World);
            }
        }

        public void NormalPhysics(ref Vector3 PhysicsPosition, ref Vector3 v, ref Vector3 w, Transform transform,
                              ref int countTime, ref Vector3[] lastW, ref Vector3[] lastV,
                              ref Vector3[] position, ref Vector3[] V, ref Vector3[] W, int i)
        {
            // Contact-point velocity: ball velocity plus the surface speed from spin, with degrees
            // turned to radians by 3.14/180. For the rolling relation used in Ontrack (w.z =
            // v.x·180/(3.14·radius)) both parts cancel and vv is zero, so no friction acts.
            vv = new Vector3(v.x - radius * w.z * 3.14f / 180, 0, v.z + radius * w.x * 3.14f / 180);  //对比看有没有假动作
            // Slip under the sleep speed counts as none, so the drag direction below becomes the
            // zero vector.
            if (vv.sqrMagnitude < sqrSleepv)
            {
                vv = Vector3.zero;
            }
            if (!Physics_Switch)
            {
                vv.x = FixFloat(vv.x);
                vv.z = FixFloat(vv.z);
            }
            // Sliding friction of size mass·g·drag against the slip; zero whenever vv is zero.
            Vector3 dragFoceV = -mass * g * drag * vv.normalized; //求方向的阻力
            // Pre-step state goes to index i of the trajectory arrays, then the current v and w go
            // into the ring slot for this step.
            position[i] = PhysicsPosition;
            V[i] = v;
            W[i] = w;
            lastW[countTime] = w;
            lastV[countTime] = v;
            // lastW and lastV form a three-slot ring indexed by countTime, so both arrays need at
            // least three entries. previous and next are the slots before and after countTime. With
            // countTime 0, previous = 2 and next = 1. countTime advances only when the ball keeps
            // moving, at the end of the else branch.
            int previous = (countTime + 2) % 3;
            int next = (countTime + 1) % 3;
            //换位置前，求一个下个位置的虚拟速度和位置
            wnext = w - new Vector3(-dragFoceV.z * Instance.constantphy, 0, dragFoceV.x * Instance.constantphy);
            vnext = v + (dragFoceV / mass) * Time.fixedDeltaTime;
            vvnext = new Vector3(vnext.x - radius * wnext.z * 3.14f / 180, 0, vnext.z + radius * wnext.x * 3.14f / 180);
            if (!Physics_Switch)
            {
                vvnext = new Vector3(FixFloat(vvnext.x), 0, FixFloat(vvnext.z));
            }
            //假动作判断
            if ((Vector3.Dot(wnext - wnext.y * Vector3.up, w - w.y * Vector3.up) < 0 && Vector3.Dot(lastW[previous] - lastW[previous].y * Vector3.up, w - w.y * Vector3.up) < 0
                    && Vector3.Dot(lastV[next], lastV[previous]) < 0 && Vector3.Dot(vnext, v) < 0 && Vector3.Dot(lastV[previous], v) < 0)
                    && v.sqrMagnitude < 100 * sqrSleepv)
            {
                // Reached when horizontal spin would reverse this step and was reversed last step,
                // the stored velocities alternate direction, the next velocity reverses, and
                // squared speed is under 100·sqrSleepv. The ball is taken to be rocking about rest
                // and is stopped, keeping w.y; countTime does not advance on this path.
                v = Vector3.zero;
                w.x = 0;
                w.z = 0;

            }
            else
            {
                // Applies this step's friction; the spin change matches the one predicted in
                // wnext.
                v += (dragFoceV / mass) * Time.fixedDeltaTime;
                w += new Vector3(dragFoceV.z * Instance.constantphy, 0, -dragFoceV.x * Instance.constantphy);//虚拟力施加的角度
                // With Physics_Switch on, the slow damping applies only when both speed and
                // horizontal spin are small; with it off, speed alone decides, and vertical spin
                // always uses slowrolldragy.
                if (Physics_Switch)
                {
                    if (v.sqrMagnitude < 100 * sqrSleepv && w.x * w.x + w.z * w.z < 100 * sqrSleepw)
                    {
                        v *= (1 - Instance.slowrolldrag);
                        w *= (1 - Instance.slowrolldrag);
                        w.y *= (1 - 1 * Instance.slowrolldragy);
                    }
                    else
                    {
                        v *= (1 - Instance.rolldrag);
                        w *= (1 - Instance.rolldrag);
                        w.y *= (1 - 1 * Instance.rolldragy);
                    }

                }
                else//如果关闭物理引擎。
                {
                    if (v.sqrMagnitude > 100 * sqrSleepv)//如果速度大于100的平方
                    {
                        v *= (1 - Instance.rolldrag);
                        w *= (1 - Instance.rolldrag);
                        w.y *= (1 - 1 * Instance.slowrolldragy);
                    }
                    else
                    {
                        v *= (1 - Instance.slowrolldrag);
                        w *= (1 - Instance.slowrolldrag);
                        w.y *= (1 - 1 * Instance.slowrolldragy);
                    }
                }
                // Position advances with the already updated and damped velocity.
                PhysicsPosition += v * Time.fixedDeltaTime;
                if (transform != null)
                {
                    transform.Rotate(new Vector3(w.x, -w.y, -w.z) * Time.fixedDeltaTime, Space.World);
                }
                //判断下一次换位置前的虚拟速度和虚拟速度角度
                if (vv.sqrMagnitude < 1 * sqrSleepv && (v.sqrMagnitude < 2 * sqrSleepv || vnext.sqrMagnitude < 3 * sqrSleepv))
                {
                    // Stops translation when the ball was barely slipping at the start and its
                    // speed, now or in the trial step, is within a small multiple of the sleep
                    // speed; the spin cut-offs below are separate, so a ball may stop moving while
                    // still spinning.
                    v = Vector3.zero;
                }
                if (w.y * w.y < 2 * sqrSleepw)
                {
                    w.y = 0;
                }
                if (w.x * w.x + w.z * w.z < 2 * sqrSleepw)
                {
                    w.x = 0;
                    w.z = 0;
                }
                // Advances the ring: with countTime 2, the next call writes slot 0.
                countTime = next;
            }
        }

        /// <summary>
        /// 由击球物理公式求当前速度和角度,主球发力自己模拟，速度方向指向白球，物理公式后方向射出杆的方向.这个真是神公式!!
        /// </summary>
        /// <param name="I">冲量</param>
        /// <param name="x">击球点x</param>
        /// <param name="z">击球点z</param>
        /// <param name="phi">击球俯仰角</param>
        /// <param name="cue">击球方向,Y方向落所在平面为二维平面</param>
        public void Shot(float I, float x, float z, float phi, Vector2 cue, ref Vector3 v, ref Vector3 w, float spin)
        {
            // The cue vector's x and y serve as sine and cosine of the aim, so cue (0, 1) sends
            // the ball along +x and (1, 0) along +z.
            float sina = cue.normalized.x;
            float cosa = cue.normalized.y;//这几个cosa，sina决定主球方向
            // Only the horizontal part I·cos(phi) moves the ball: I 200, phi 0 and mass 2 give
            // speed 100 along the aim.
            v.x = I * Mathf.Cos(phi) * cosa / mass;
            v.z = I * Mathf.Cos(phi) * sina / mass;

            // The launch velocity is cut to five significant digits whatever Physics_Switch says.
            v = new Vector3(FixFloat(v.x), FixFloat(v.y), FixFloat(v.z));

            x = -x;
            // h is the height of the hit point on the cue-ball face, from radius² = x² + z² + h²;
            // a hit point outside the ball clamps h to zero instead of producing NaN.
            float h = radius * radius - z * z - x * x;
            if (h < 0) h = 0;
            else h = Mathf.Sqrt(h);
            // The shared factor is impulse over the moment of inertia 0.4·mass·radius², times
            // 180/π for degrees per second. A centred hit (x 0, z 0, phi 0) gives h = radius and
            // every term zero, so no spin. With phi 0, w.x and w.z reduce to factor·z times sina
            // and −cosa, a spin axis perpendicular to the aim.
            w.x = (1 + spin) * I / (0.4f * mass * radius * radius * Mathf.PI / 180) * ((z * Mathf.Cos(phi) + h * Mathf.Sin(phi)) * sina + x * Mathf.Sin(phi) * cosa);
            w.z = (1 + spin) * I / (0.4f * mass * radius * radius * Mathf.PI / 180) * (-(z * Mathf.Cos(phi) + h * Mathf.Sin(phi)) * cosa + x * Mathf.Sin(phi) * sina);
            // Vertical spin comes only from the sideways offset and the horizontal impulse; (1 +
            // spin) scales all three components alike.
            w.y = -(1 + spin) * I * Mathf.Cos(phi) / (0.4f * mass * radius * radius * Mathf.PI / 180) * x;
        }

        public bool Boundary(Vector2 dian1, Vector2 dian2, bool Out,
            ref Vector3 PhysicsPosition, ref Vector3 v, ref Vector3 w, ref bool pengb)
        {
            // A ball that barely moves this step cannot reach the edge, so it returns before
            // changing any state.
            ballballnext = new Vector2(v.x * Time.fixedDeltaTime, v.z * Time.fixedDeltaTime);
            if (ballballnext.sqrMagnitude < eps)
            {
                return false;
            }
            // dian1 and dian2 are the edge end points in table x–z coordinates, held in a Vector2
            // as (x, z).
            dian1dian2 = new Vector2(dian2.x - dian1.x, dian2.y - dian1.y);
            dian1ball = new Vector2(PhysicsPosition.x - dian1.x, PhysicsPosition.z - dian1.y);
            dian2ball = new Vector2(PhysicsPosition.x - dian2.x, PhysicsPosition.z - dian2.y);
            dian1ballnext = new Vector2(PhysicsPosition.x + v.x * Time.fixedDeltaTime - dian1.x, PhysicsPosition.z + v.z * Time.fixedDeltaTime - dian1.y);
            dian2ballnext = new Vector2(PhysicsPosition.x + v.x * Time.fixedDeltaTime - dian2.x, PhysicsPosition.z + v.z * Time.fixedDeltaTime - dian2.y);
            balldian1 = -dian1ball;
            ballnextdian1 = -dian1ballnext;
            // The cross product of the next center's offsets to both end points is the distance to
            // the edge line times the edge length, so squaring and dividing by the squared length
            // gives the squared distance.
            h = Mathf.Abs(dian1ballnext.x * dian2ballnext.y - dian1ballnext.y * dian2ballnext.x);
            h = h * h / dian1dian2.sqrMagnitude;
            juli = FixFloat(h);
            if (!Physics_Switch)
            {
                dian1dian2 = new Vector2(FixFloat(dian1dian2.x), FixFloat(dian1dian2.y));
            }
            // (cosalpha, sinalpha) is the edge direction turned a quarter turn, (−dy, dx)
            // normalized, and serves as the normal of the contact frame; an edge along +x gives
            // (0, 1).
            if (Physics_Switch)
            {
                sinalpha = dian1dian2.normalized.x;
                cosalpha = -dian1dian2.normalized.y;
            }
            else
            {
                sinalpha = FixFloat(dian1dian2.normalized.x);
                cosalpha = FixFloat(-dian1dian2.normalized.y);
            }
            // The projection signs locate the current center along the edge: both non-negative
            // means past dian2, both non-positive means before dian1, mixed means between, giving
            // the squared distance to the nearer end point or to the line.
            m1 = Vector2.Dot(dian1dian2, dian1ball);
            m2 = Vector2.Dot(dian1dian2, dian2ball);
            if (m1 >= 0 && m2 >= 0)
            {
                nowjuli = dian2ball.sqrMagnitude;
            }
            if (m1 <= 0 && m2 <= 0)
            {
                nowjuli = dian1ball.sqrMagnitude;
            }
            if (m1 >= 0 && m2 <= 0)
            {
                nowjuli = Mathf.Abs(dian1ball.x * dian2ball.y - dian1ball.y * dian2ball.x) / dian1dian2.magnitude;
                nowjuli = nowjuli * nowjuli;
            }
            // qiedian runs from the center to the point of the ball facing the edge, radius long
            // along the normal; qiediandian1 and qiediandian2 run from that point to the end
            // points.
            qiedian = -new Vector2(dian1dian2.y, -dian1dian2.x).normalized * radius;
            qiediandian1 = -dian1ball - qiedian;
            qiediandian2 = -dian2ball - qiedian;
            //不是巧设的话，就要保证这个优弧不同时满足才可以
            if (!(balldian1.x * dian1dian2.y - balldian1.y * dian1dian2.x < 0 &&
                    ((qiediandian1.x * dian1dian2.y - qiediandian1.y * dian1dian2.x < 0) ||
                    (nowjuli < r_2 && m1 >= 0 && m2 <= 0)) &&
                    (juli < r_2 || ballnextdian1.x * dian1dian2.y - ballnextdian1.y * dian1dian2.x > 0) &&
                    v.x * qiediandian1.y - v.z * qiediandian1.x >= 0 && v.x * qiediandian2.y - v.z * qiediandian2.x <= 0))
            {
                // A hit needs all of these: the center lies where the cross with dian1dian2 is
                // negative; the facing point is too, or the ball already overlaps the segment
                // span; the next center is within r_2 of the line or has crossed it; and the
                // velocity points between the facing point's rays to the two end points.
                return false;
            }
            // The cross product is distance·|edge| and the dot with the edge perpendicular is
            // normal speed·|edge|, so the lengths cancel: t = (distance − radius)/normal speed.
            // Distance 30, radius 10 and normal speed 400 give t = 0.05.
            t = (Mathf.Abs(dian1ball.x * dian2ball.y - dian1ball.y * dian2ball.x) - radius * dian1dian2.magnitude) /
                Mathf.Abs(Vector2.Dot(new Vector2(-dian1dian2.y, dian1dian2.x), new Vector2(v.x, v.z)));
            // Moves the center to where it touches the edge before the bounce is computed.
            PhysicsPosition += v * t;
            if (!Physics_Switch)
            {
                PhysicsPosition = new Vector3(FixFloat(PhysicsPosition.x), FixFloat(PhysicsPosition.y), FixFloat(PhysicsPosition.z));
            }
            // Velocity in the contact frame: v1n along the normal, v1t along the edge; the inverse
            // rotation at the end restores x and z.
            v1n = v.x * cosalpha + v.z * sinalpha;
            v1t = -v.x * sinalpha + v.z * cosalpha;
            // The normal spin w1n passes through the bounce unchanged; Physics_Switch2 only
            // decides the sign given to w.x when reading it.
            if (Physics_Switch2)
            {
                w1n = w.x * cosalpha + w.z * sinalpha;
            }
            else
            {
                w1n = -w.x * cosalpha + w.z * sinalpha;
            }
            w1t = -w.x * sinalpha + w.z * cosalpha;
            // Restitution drawn from the shared generator in [0.9, 1), so the order in which
            // Boundary, Corner and BallCollide run decides which draw each bounce gets.
            energylostwall = getRand(0.9f, 1f);
            if (TypeIsSnooker)
            {
                energylostwall = getRand(0.9f, 1f);
            }
            // Slip of the contact point along the edge (tangential speed minus vertical spin
            // turned into linear speed) and vertically (from spin about the edge axis); friction
            // opposes their combined direction.
            vxiangt = v1t - Mathf.Deg2Rad * radius * w.y;
            vxiangy = Mathf.Deg2Rad * radius * w1t;
            if (!Physics_Switch)
            {
                vxiangt = FixFloat(vxiangt);
                vxiangy = FixFloat(vxiangy);
            }

            xishu1 = 0f;
            xishu2 = 0f;
            // xishu1 and xishu2 form the unit vector opposite the slip; with no slip both stay
            // zero and friction has no effect.
            if (Mathf.Abs(vxiangt) > eps || Mathf.Abs(vxiangy) > eps)
            {
                xishu1 = -vxiangt / Mathf.Sqrt(vxiangy * vxiangy + vxiangt * vxiangt);
                xishu2 = -vxiangy / Mathf.Sqrt(vxiangy * vxiangy + vxiangt * vxiangt);
            }
            // The normal speed is reversed and scaled by restitution: v1n −200 with 0.95 becomes
            // 190.
            v1n1 = -energylostwall * v1n;
            float speedfactor = 1;
            // Friction grows with impact speed: |v1n| 500 gives a factor of 1.1.
            if (Physics_Switch2)
                speedfactor = 1 + Mathf.Abs(v1n) / 5000;
            if (Out)
            {
                // Friction impulse per unit mass is mu·|change of normal speed|, capped at 2/7 of
                // the tangential slip, the change that ends a solid sphere's slip. Example:
                // miubian 0.2 and change 390 give 78, but vxiangt 140 caps it at 40.
                bianhua = Mathf.Abs(miubian * (v1n1 - v1n) * speedfactor);
                if (Mathf.Abs(miubian * (v1n1 - v1n) * speedfactor) > Mathf.Abs(vxiangt) * 2 / 7)
                {
                    bianhua = Mathf.Abs(vxiangt) * 2 / 7;
                    if (!Physics_Switch)
                    {
                        bianhua = FixFloat(bianhua);
                    }
                }
            }
            else
            {
                bianhua = Mathf.Abs(miuinbian * speedfactor * (v1n1 - v1n));
                if (Mathf.Abs(miuinbian * speedfactor * (v1n1 - v1n)) > Mathf.Abs(vxiangt) * 2 / 7)
                {
                    bianhua = Mathf.Abs(vxiangt) * 2 / 7;
                    if (!Physics_Switch)
                    {
                        bianhua = FixFloat(bianhua);
                    }
                }
            }
            // Tangential speed shifts by the impulse along the slip direction; the rotation back
            // uses the transpose of the frame.
            v1t1 = v1t + bianhua * xishu1;
            v.x = v1n1 * cosalpha - v1t1 * sinalpha;
            v.z = v1n1 * sinalpha + v1t1 * cosalpha;



            // Spin keeps its normal part, clears the edge-axis part unless Physics_Switch2 is on,
            // and converts impulse to spin by 180/(1.2566371·radius); 1.2566371 is 0.4·π, so this
            // is change/(0.4·radius) in degrees.
            w1n1 = w1n;
            w1t1 = 0;
            if (Physics_Switch2)
                w1t1 = w1t + bianhua * xishu2 * 180 / (1.2566371f * radius);


            w.x = w1n1 * cosalpha - w1t1 * sinalpha;
            w.z = w1n1 * sinalpha + w1t1 * cosalpha;

            w.y = w.y - bianhua * xishu1 * 180 / (1.2566371f * radius);
            w.y = FixFloat(w.y);
            // pengb is only ever set to true here, so the caller has to clear it between uses.
            pengb = true;
            return true;
        }

        public bool Corner(ref Vector3 v, ref Vector3 w, ref Vector3 PhysicsPosition, Vector2 cornerposition, Vector2 cornervector1, Vector2 cornervector2,
            ref bool pengj)
        {
            // cor scales how far the ball moves to contact: 0.99 stops just short, and 1.01 is
            // used when the corner lies behind the start of the step.
            cor = 0.99f;
            jj1 = new Vector2(v.x * Time.fixedDeltaTime, v.z * Time.fixedDeltaTime);
            if (jj1.sqrMagnitude < eps)
            {
                return false;
            }
            corner = cornerposition;
            jcorner = new Vector2(corner.x - PhysicsPosition.x, corner.y - PhysicsPosition.z);
            // Corners whose squared distance exceeds 25·d_2 are skipped before any further work.
            if (jcorner.sqrMagnitude > 25 * d_2)
            {
                return false;
            }
            // The cushion vectors are rounded only in the fixed-point mode; below they serve only
            // in sign tests.
            if (!Physics_Switch)
            {
                cornervector1 = new Vector2(FixFloat(cornervector1.x), FixFloat(cornervector1.y));
                cornervector2 = new Vector2(FixFloat(cornervector2.x), FixFloat(cornervector2.y));
            }
            qiedian1 = new Vector2(-cornervector1.y, cornervector1.x).normalized * radius;
            qiedian2 = new Vector2(-cornervector2.y, cornervector2.x).normalized * radius;




            // j1corner runs from the next center to the corner; juli is the squared distance from
            // the corner to the line of motion, replaced by the distance to the nearer end of the
            // step when the corner projects outside it.
            j1corner = new Vector2(corner.x - PhysicsPosition.x - v.x * Time.fixedDeltaTime, corner.y - PhysicsPosition.z - v.z * Time.fixedDeltaTime);
            h = Mathf.Abs(jcorner.x * j1corner.y - jcorner.y * j1corner.x);
            h = h * h / jj1.sqrMagnitude;
            juli = FixFloat(h);
            m1 = Vector2.Dot(jcorner, jj1);
            m2 = Vector2.Dot(j1corner, jj1);
            if (m1 >= 0 && m2 >= 0)
            {
                juli = j1corner.sqrMagnitude;
            }
            if (m1 <= 0 && m2 <= 0)
            {
                juli = jcorner.sqrMagnitude;
                cor = 1.01f;
            }
            //撞击点和速度方向可能不会同一直线
            delta = (2 * v.z * jcorner.y + 2 * v.x * jcorner.x) * (2 * v.z * jcorner.y + 2 * v.x * jcorner.x)
                - 4 * (v.x * v.x + v.z * v.z) * (jcorner.x * jcorner.x + jcorner.y * jcorner.y - r_2);
            // Contact time solves |jcorner − t·v|² = r_2, i.e. |v|²t² − 2(v·jcorner)t + |jcorner|²
            // − r_2 = 0; a negative discriminant means the path never comes that close to the
            // corner.
            if (delta < 0)
            {
                return false;
            }
            delta = FixFloat(delta);
            t1 = (2 * v.z * jcorner.y + 2 * v.x * jcorner.x + Mathf.Sqrt(delta)) / (2 * (v.x * v.x + v.z * v.z));
            t2 = (2 * v.z * jcorner.y + 2 * v.x * jcorner.x - Mathf.Sqrt(delta)) / (2 * (v.x * v.x + v.z * v.z));
            t1 = FixFloat(t1);
            t2 = FixFloat(t2);
            // The smaller signed root is the first touch: roots 0.02 and 0.05 give 0.02.
            t = t2;
            if (t1 < t2) t = t1;
            // colliderorient points from the center at contact to the corner and becomes the
            // normal of the bounce frame.
            if (Physics_Switch)
            {
                colliderorient = new Vector2(jcorner.x - t * v.x, jcorner.y - t * v.z).normalized;
            }
            else
            {
                colliderorient = new Vector2(FixFloat(jcorner.x - t * v.x), FixFloat(jcorner.y - t * v.z)).normalized;
            }
            // The hit counts only when the corner is within reach this step or passed between its
            // start and end, and the contact direction lies against cornervector1 and along
            // cornervector2.
            if (!((juli <= r_2 || Vector2.Dot(jcorner, j1corner) < 0) && Vector2.Dot(cornervector1, colliderorient) < 0 && Vector2.Dot(cornervector2, colliderorient) > 0))
            {
                return false;
            }
            PhysicsPosition += cor * v * t;
            if (!Physics_Switch)
            {
                // In the fixed-point mode the averaged coefficient is divided by 2·10^8, leaving
                // corner bounces nearly frictionless.
                miucorner = (miubian + miuinbian) / (2 * 100000000);
            }
            else
            {
                miucorner = (miubian + miuinbian) / (2);
            }
            cosalpha = colliderorient.x;
            sinalpha = colliderorient.y;
            v1n = v.x * cosalpha + v.z * sinalpha;
            v1t = -v.x * sinalpha + v.z * cosalpha;
            if (Physics_Switch2)
            {
                w1n = w.x * cosalpha + w.z * sinalpha;
            }
            else
            {
                w1n = -w.x * cosalpha + w.z * sinalpha;
            }
            w1t = -w.x * sinalpha + w.z * cosalpha;
            // From here the response matches Boundary, with colliderorient as the normal and the
            // averaged coefficient in place of the Out choice.
            energylostwall = getRand(0.9f, 1f);
            vxiangt = v1t - Mathf.Deg2Rad * radius * w.y;
            vxiangy = Mathf.Deg2Rad * radius * w1t;
            if (!Physics_Switch)
            {
                vxiangt = FixFloat(vxiangt);
                vxiangy = FixFloat(vxiangy);
            }
            xishu1 = 0f;
            xishu2 = 0f;
            if (Mathf.Abs(vxiangt) > eps || Mathf.Abs(vxiangy) > eps)
            {
                xishu1 = -vxiangt / Mathf.Sqrt(vxiangy * vxiangy + vxiangt * vxiangt);
                xishu2 = -vxiangy / Mathf.Sqrt(vxiangy * vxiangy + vxiangt * vxiangt);
            }
            float speedfactor = 1;
            if (Physics_Switch2)
                speedfactor = 1 + Mathf.Abs(v1n) / 5000;
            v1n1 = -energylostwall * v1n;
            bianhua = Mathf.Abs(miucorner * (v1n1 - v1n) * speedfactor);
            if (Mathf.Abs(miucorner * (v1n1 - v1n) * speedfactor) > Mathf.Abs(vxiangt) * 2 / 7)
            {
                bianhua = Mathf.Abs(vxiangt) * 2 / 7;
                if (!Physics_Switch)
                {
                    bianhua = FixFloat(bianhua);
                }
            }
            v1t1 = v1t + bianhua * xishu1;
            v.x = v1n1 * cosalpha - v1t1 * sinalpha;
            v.z = v1n1 * sinalpha + v1t1 * cosalpha;


            w1n1 = w1n;
            w1t1 = 0;
            if (Physics_Switch2)
                w1t1 = w1t + bianhua * xishu2 * 180 / (1.2566371f * radius);
            w.x = w1n1 * cosalpha - w1t1 * sinalpha;
            w.z = w1n1 * sinalpha + w1t1 * cosalpha;
            w.y = w.y - bianhua * xishu1 * 180 / (1.2566371f * radius);
            w.y = FixFloat(w.y);
            // pengj is only set to true, never cleared here.
            pengj = true;
            return true;
        }

        public void Ontrack(float xtrack, float ztrack, int inhole, Vector3 PhysicsPosition)
        {
            // Chooses a guide velocity of size 100 along the return track; later tests override
            // earlier ones, and when none matches vtrack keeps its previous value.
            if (PhysicsPosition.x < xtrack)
            {
                vtrack = new Vector3(100, 0, 0);
            }
            // The z rule uses a limit lowered by inhole radii.
            if (PhysicsPosition.z < ztrack - inhole * radius)
            {
                vtrack = new Vector3(0, 0, 100);
            }
            // In the corner quadrant the velocity is the offset from (xtrack, ztrack) turned a
            // quarter turn, times 100, so the ball circles that point: at (xtrack + 1, ztrack − 2)
            // it gets (200, 0, 100).
            if (PhysicsPosition.x >= xtrack && PhysicsPosition.z <= ztrack)
            {
                vtrack = new Vector3(ztrack - PhysicsPosition.z, 0, PhysicsPosition.x - xtrack) * 100;
            }
            // Rolling spin for that velocity in degrees per second, the relation under which
            // NormalPhysics sees zero contact slip.
            wtrack.z = vtrack.x * 180 / 3.14f / radius;
            wtrack.x = -vtrack.z * 180 / 3.14f / radius;
        }
        //防止球落在两个点的矩形中间
        public bool InHole(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4, Vector3 PhysicsPosition)
        {
            // p6 is a weighted mean with weight 1/8 on p1 and p3 and 3/8 on p2 and p4; p1 and p3
            // are then replaced by the midpoints of p1–p2 and p3–p4.
            Vector2 p6 = (p1 + p3) / 8f + (p2 + p4) * 0.375f;
            p1 = (p1 + p2) / 2;
            p3 = (p3 + p4) / 2;
            Vector2 jp1 = new Vector2(PhysicsPosition.x - p1.x, PhysicsPosition.z - p1.y);
            Vector2 jp3 = new Vector2(PhysicsPosition.x - p3.x, PhysicsPosition.z - p3.y);
            Vector2 jp6 = new Vector2(PhysicsPosition.x - p6.x, PhysicsPosition.z - p6.y);
            m1 = Vector2.Dot(p6 - p1, jp6);
            m2 = Vector2.Dot(p6 - p3, jp6);
            // True when the squared distance to p6 is under 64·d_2 and the ball lies past one of
            // three lines: first midpoint to p6 while short of p6, p6 to second midpoint while
            // short of p6 from that side, or the line joining the two midpoints.
            return jp6.sqrMagnitude < 64f * d_2 && ((jp1.x * (p6 - p1).y - jp1.y * (p6 - p1).x < 0 && m1 < 0) ||
                (jp3.x * (p3 - p6).y - jp3.y * (p3 - p6).x < 0 && m2 < 0) || (jp1.x * (p3 - p1).y - jp1.y * (p3 - p1).x < 0));
        }

        //小球碰撞
        public bool BallCollide(ref Vector3 ball1_PhysicsPosition, ref Vector3 ball1_v, ref Vector3 ball1_w, ref Vector3 ball2_PhysicsPosition, ref Vector3 ball2_v, ref Vector3 ball2_w, bool IsMyTurn,bool IsFirstShot)
        {
            // Works relative to ball2: v12 is ball1's velocity minus ball2's, and equal velocities
            // cannot produce a hit.
            v12 = new Vector2(ball1_v.x - ball2_v.x, ball1_v.z - ball2_v.z);
            if (v12.sqrMagnitude < eps)
            {
                return false;
            }
            // ball1ball1next is the relative displacement over one frame and ball2ball1 the
            // current offset from ball2 to ball1.
            ball1ball1next = new Vector2(v12.x * Time.deltaTime, v12.y * Time.deltaTime);
            ball2ball1 = new Vector2(ball1_PhysicsPosition.x - ball2_PhysicsPosition.x, ball1_PhysicsPosition.z - ball2_PhysicsPosition.z);
            // Pairs whose squared distance exceeds 25·d_2 are skipped.
            if (ball2ball1.sqrMagnitude > 25 * d_2)
            {
                return false;
            }
            ball2ball1next = ball2ball1 + ball1ball1next;
            // QiuJuLi becomes the squared closest center distance over the step: the line distance
            // when the closest point lies inside the step, else the start or end distance; more
            // than d_2 means no contact.
            h = Mathf.Abs(ball2ball1.x * ball2ball1next.y - ball2ball1.y * ball2ball1next.x);
            h = h * h / ball1ball1next.sqrMagnitude;
            m1 = Vector2.Dot(ball2ball1, ball1ball1next);
            m2 = Vector2.Dot(ball2ball1next, ball1ball1next);
            QiuJuLi = FixFloat(h);
            if (m1 > 0 && m2 > 0)
            {
                QiuJuLi = ball2ball1.sqrMagnitude;
            }
            if (m1 < 0 && m2 < 0)
            {
                QiuJuLi = ball2ball1next.sqrMagnitude;
            }
            if (QiuJuLi > d_2)
            {
                return false;
            }
            // 判断撞击角度和速度方向一致
            delta = (2 * v12.y * ball2ball1.y + 2 * v12.x * ball2ball1.x) * (2 * v12.y * ball2ball1.y + 2 * v12.x * ball2ball1.x)
                - 4 * (v12.x * v12.x + v12.y * v12.y)
                * (ball2ball1.x * ball2ball1.x + ball2ball1.y * ball2ball1.y - 4 * radius * radius);
            if (delta < 0)
            {
                return false;
            }
            // Roots of |ball2ball1 + t·v12|² = 4·radius², the relative times at which the centers
            // are two radii apart; the root nearer zero is kept, which also covers overlapping
            // balls where one root is negative.
            t1 = (-(2 * v12.y * ball2ball1.y + 2 * v12.x * ball2ball1.x) + Mathf.Sqrt(delta)) / (2 * (v12.x * v12.x + v12.y * v12.y));
            t2 = (-(2 * v12.y * ball2ball1.y + 2 * v12.x * ball2ball1.x) - Mathf.Sqrt(delta)) / (2 * (v12.x * v12.x + v12.y * v12.y));
            t1 = FixFloat(t1);
            t2 = FixFloat(t2);
            t = t2;
            if (Mathf.Abs(t1) < Mathf.Abs(t2)) t = t1;


            // colliderorient is the unit vector from ball1 to ball2 at contact and gives the
            // normal (CosAlpha, SinAlpha).
            colliderorient = new Vector2(-ball2ball1.x - t * v12.x, -ball2ball1.y - t * v12.y).normalized;
            CosAlpha = colliderorient.x;
            SinAlpha = colliderorient.y;
            ax = 1;
            ay = 1;
            // Already overlapping: the normal comes from the current centers instead, and on the
            // first shot each axis of the offset is scaled by a random factor in [0.8, 1.2), so
            // the break differs per seed.
            if (ball2ball1.sqrMagnitude < d_2)
            {
                if (IsFirstShot)
                {
                    ax = getRand(0.8f, 1.2f);
                    ay = getRand(0.8f, 1.2f);
                }
                ball2ball1rand = new Vector2(ball2ball1.x * ax, ball2ball1.y * ay);
                CosAlpha = -ball2ball1rand.normalized.x;
                SinAlpha = -ball2ball1rand.normalized.y;
                xiang21 = new Vector3(CosAlpha, 0f, SinAlpha);
                if (!Physics_Switch)
                {
                    ball1_PhysicsPosition = new Vector3(FixFloat(ball1_PhysicsPosition.x), FixFloat(ball1_PhysicsPosition.y), FixFloat(ball1_PhysicsPosition.z));
                    ball2_PhysicsPosition = new Vector3(FixFloat(ball2_PhysicsPosition.x), FixFloat(ball2_PhysicsPosition.y), FixFloat(ball2_PhysicsPosition.z));
                }
                // dist is the overlap depth; moving each ball 0.51·dist apart along xiang21
                // separates them by 1.02 times the overlap, so an overlap of 2 leaves a gap of
                // 0.04.
                dist = 2 * radius - Mathf.Sqrt((ball1_PhysicsPosition.x - ball2_PhysicsPosition.x) * (ball1_PhysicsPosition.x - ball2_PhysicsPosition.x) +
                    (ball1_PhysicsPosition.z - ball2_PhysicsPosition.z) * (ball1_PhysicsPosition.z - ball2_PhysicsPosition.z));
                ball1_PhysicsPosition -= 0.51f * dist * xiang21;
                ball2_PhysicsPosition += 0.51f * dist * xiang21;
                if (!Physics_Switch)
                {
                    ball1_PhysicsPosition = new Vector3(FixFloat(ball1_PhysicsPosition.x), FixFloat(ball1_PhysicsPosition.y), FixFloat(ball1_PhysicsPosition.z));
                    ball2_PhysicsPosition = new Vector3(FixFloat(ball2_PhysicsPosition.x), FixFloat(ball2_PhysicsPosition.y), FixFloat(ball2_PhysicsPosition.z));
                }
            }
            else
            { 
                // Otherwise both balls advance 99% of the way to contact and stay just apart.
                ball1_PhysicsPosition += 0.99f * ball1_v * t;
                ball2_PhysicsPosition += 0.99f * ball2_v * t;
                if (!Physics_Switch)
                {
                    ball1_PhysicsPosition = new Vector3(FixFloat(ball1_PhysicsPosition.x), FixFloat(ball1_PhysicsPosition.y), FixFloat(ball1_PhysicsPosition.z));
                    ball2_PhysicsPosition = new Vector3(FixFloat(ball2_PhysicsPosition.x), FixFloat(ball2_PhysicsPosition.y), FixFloat(ball2_PhysicsPosition.z));
                }
            }
            // Restitution falls in [0.88, 1.04), so values above 1 make the balls separate faster
            // than they approached.
            a = getRand(0.88f, 1.04f);//有个能量损失
            // Both velocities and spins are projected on the contact normal and its perpendicular.
            v1n = ball1_v.x * CosAlpha + ball1_v.z * SinAlpha;
            v1t = -ball1_v.x * SinAlpha + ball1_v.z * CosAlpha;
            v2n = ball2_v.x * CosAlpha + ball2_v.z * SinAlpha;
            v2t = -ball2_v.x * SinAlpha + ball2_v.z * CosAlpha;
            w1n = ball1_w.x * CosAlpha + ball1_w.z * SinAlpha;
            w1t = -ball1_w.x * SinAlpha + ball1_w.z * CosAlpha;
            w2n = ball2_w.x * CosAlpha + ball2_w.z * SinAlpha;
            w2t = -ball2_w.x * SinAlpha + ball2_w.z * CosAlpha;
            // Relative contact slip: tangential speed difference minus the vertical-spin
            // difference converted by 0.017444445 (3.14/180), plus a vertical part from spin about
            // the tangent axis.
            vxiangt = v1t - v2t - 0.017444445f * radius * (ball1_w.y - ball2_w.y);
            vxiangy = 0.017444445f * radius * (w1t - w2t);
            if (!Physics_Switch)
            {
                vxiangt = FixFloat(vxiangt);
                vxiangy = FixFloat(vxiangy);
            }
            xishu1 = 0f;//表示角落处,与碰撞处切向方向垂直的方向，进而求碰撞后切向速度
            xishu2 = 0f;

            if (Mathf.Abs(vxiangt) > eps || Mathf.Abs(vxiangy) > eps)
            {
                xishu1 = -vxiangt / Mathf.Sqrt(vxiangy * vxiangy + vxiangt * vxiangt);
                xishu2 = -vxiangy / Mathf.Sqrt(vxiangy * vxiangy + vxiangt * vxiangt);
            }


            // Equal-mass impact with restitution a: a = 1 swaps the normal speeds, and a = 0.9
            // with v1n 100 and v2n 0 gives 5 and 95, keeping their sum at 100.
            v1n1 = 0.5f * ((a + 1) * v2n - (a - 1) * v1n);//碰撞后的法线速度
            v2n1 = 0.5f * ((a + 1) * v1n - (a - 1) * v2n);
            bianhua = 0;
            // Otherwise tangential speeds and spins pass through unchanged apart from rounding.
            if (!PlayWithAi || IsMyTurn || RoomID == 1 || RoomID == 2)
            {
                bianhua = Mathf.Abs(Miu * (v1n1 - v1n));
                if (Mathf.Abs(Miu * (v1n1 - v1n)) > Mathf.Abs(vxiangt) * 2 / 7)
                {
                    bianhua = Mathf.Abs(vxiangt) * 2 / 7;
                    if (!Physics_Switch)
                    {
                        bianhua = FixFloat(bianhua);
                    }
                }
            }

            // The tangential impulse is equal and opposite on the two balls.
            v1t1 = v1t + bianhua * xishu1;//碰撞后的切向速度
            v2t1 = v2t - bianhua * xishu1;

            ball1_v.x = v1n1 * CosAlpha - v1t1 * SinAlpha;
            ball1_v.z = v1n1 * SinAlpha + v1t1 * CosAlpha;

            ball2_v.x = v2n1 * CosAlpha - v2t1 * SinAlpha;
            ball2_v.z = v2n1 * SinAlpha + v2t1 * CosAlpha;
            ball2_v.y = 0;

            w1n1 = w1n;//碰撞后的法线角度
            w2n1 = w2n;
            // Spin changes use the change/(0.4·radius) conversion to degrees, with 1.256 for
            // 0.4·π.
            w1t1 = w1t + bianhua * xishu2 * 180 / (1.256f * radius);
            w2t1 = w2t - bianhua * xishu2 * 180 / (1.256f * radius);
            if (!Physics_Switch)
            {
                w1t1 = FixFloat(w1t1);
                w2t1 = FixFloat(w2t1);
            }

            ball1_w.x = w1n1 * CosAlpha - w1t1 * SinAlpha;
            ball1_w.z = w1n1 * SinAlpha + w1t1 * CosAlpha;
            ball2_w.x = w2n1 * CosAlpha - w2t1 * SinAlpha;
            ball2_w.z = w2n1 * SinAlpha + w2t1 * CosAlpha;

            ball1_w.y = ball1_w.y - bianhua * xishu1 * 180 / (1.256f * radius);
            ball2_w.y = ball2_w.y + bianhua * xishu1 * 180 / (1.256f * radius);

            // Vertical spins are rounded whatever Physics_Switch says.
            ball1_w.y = FixFloat(ball1_w.y);
            ball2_w.y = FixFloat(ball2_w.y);
            return true;
        }
        /// <summary>
        /// 求碰撞
        /// </summary>
        /// <param name="whiteball_PhysicsPosition"></param>
        /// <param name="whiteball_v"></param>
        /// <param name="NotInHoleBallsList_k_PhysicsPosition"></param>
        /// <param name="NotInHoleBallsList_k_v"></param>
        /// <param name="NotInHoleBallsList_k_w"></param>
        /// <param name="pengball"></param>
        /// <param name="pid"></param>
        /// <param name="collidetime"></param>
        /// <param name="k"></param>
        /// <returns></returns>
        public bool BallCollideDectection(Vector3 whiteball_PhysicsPosition, Vector3 whiteball_v,
            Vector3 NotInHoleBallsList_k_PhysicsPosition, Vector3 NotInHoleBallsList_k_v, Vector3 NotInHoleBallsList_k_w,
            ref bool pengball, ref int pid, ref float collidetime, int k)
        {
            //如果彼此换位距离大于25直径的平方，直接跳过
            Vector3 vrel = whiteball_v - NotInHoleBallsList_k_v;
            // Tests one candidate ball k and keeps the earliest hit: collidetime must start above
            // any real contact time, and pengball, collidetime and pid change only when this t is
            // smaller.
            if (vrel.sqrMagnitude > eps)//如果速度不同
            {
                jk = new Vector2(NotInHoleBallsList_k_PhysicsPosition.x - whiteball_PhysicsPosition.x,
                    NotInHoleBallsList_k_PhysicsPosition.z - whiteball_PhysicsPosition.z);
                if (jk.sqrMagnitude < 25 * d_2)
                {
                    // j1k runs from the center after one step of relative motion to ball k, so jj1
                    // is that step's relative displacement.
                    j1k = new Vector2(NotInHoleBallsList_k_PhysicsPosition.x - (whiteball_PhysicsPosition + vrel * Time.fixedDeltaTime).x,
                        NotInHoleBallsList_k_PhysicsPosition.z - (whiteball_PhysicsPosition + vrel * Time.fixedDeltaTime).z);
                    jj1 = jk - j1k;
                    if (jj1.sqrMagnitude < eps)
                    {
                        return false;
                    }
                    // Same closest-approach test as BallCollide, with the projection signs
                    // reversed because jk points toward ball k.
                    Tempf = Mathf.Abs(jk.x * j1k.y - jk.y * j1k.x);
                    h = Tempf * Tempf / jj1.sqrMagnitude;
                    juli = h;
                    m1 = Vector2.Dot(jk, jj1);
                    m2 = Vector2.Dot(j1k, jj1);
                    if (m1 > 0 && m2 > 0)
                    {
                        juli = j1k.sqrMagnitude;
                    }
                    if (m1 < 0 && m2 < 0)
                    {
                        juli = jk.sqrMagnitude;
                    }
                    if (juli <= d_2)
                    {
                        // 直线与圆的碰撞点交点
                        Tempf = 2 * vrel.z * jk.y + 2 * vrel.x * jk.x;
                        // With Tempf = 2·vrel·jk and Tempf2 = 2|vrel|², delta = Tempf² −
                        // 2·Tempf2·c is the usual b² − 4ac and t = (Tempf ± √delta)/Tempf2; a
                        // negative delta is clamped to zero so a grazing pass still gets a time.
                        Tempf2 = 2 * (vrel.x * vrel.x + vrel.z * vrel.z);
                        delta = Tempf * Tempf - 2 * Tempf2
                            * (jk.x * jk.x + jk.y * jk.y - d_2);
                        if (delta < 0)
                            delta = 0;
                        delta = Mathf.Sqrt(delta);
                        t1 = (Tempf + delta) / Tempf2;
                        t2 = (Tempf - delta) / Tempf2;
                        t = t2;
                        // Keeping the root of smaller magnitude lets a pair already touching yield
                        // a small, possibly negative, t that wins the minimum.
                        if (Mathf.Abs(t1) < Mathf.Abs(t2)) t = t1;
                        if (t < collidetime)
                        {
                            pengball = true;
                            collidetime = t;
                            pid = k;
                        }
                    }
                }
            }
            // Returns false only for a negligible displacement; a recorded hit and no hit both
            // return true.
            return true;
        }
        public bool DetectionBall(Vector3 ballControllers_k_PhysicsPosition, Vector3[] position, Vector3[] V,
            int j, ref bool pengball, ref bool pengball1, ref int pid, ref float collidetime, int k)
        {
            // Tests the predicted segment from position[j] to position[j + 1], with V[j] as its
            // velocity, against ball k at rest; the arrays need entry j + 1, and t is in the time
            // units of V[j].
            jk = new Vector2(ballControllers_k_PhysicsPosition.x - position[j].x, ballControllers_k_PhysicsPosition.z - position[j].z);
            if (jk.sqrMagnitude < 25 * d_2)
            {
                j1k = new Vector2(ballControllers_k_PhysicsPosition.x - position[j + 1].x,
                    ballControllers_k_PhysicsPosition.z - position[j + 1].z);
                jj1 = jk - j1k;
                if (jj1.sqrMagnitude < eps)
                {
                    return false;
                }
                tempf = Mathf.Abs(jk.x * j1k.y - jk.y * j1k.x);
                h = tempf * tempf / jj1.sqrMagnitude;
                juli = h;
                m1 = Vector2.Dot(jk, jj1);
                m2 = Vector2.Dot(j1k, jj1);
                if (m1 > 0 && m2 > 0)
                {
                    juli = j1k.sqrMagnitude;
                }
                if (m1 < 0 && m2 < 0)
                {
                    juli = jk.sqrMagnitude;
                }
                if (juli <= d_2)
                {
                    // 直线与圆的碰撞点交点
                    tempf = 2 * V[j].z * jk.y + 2 * V[j].x * jk.x;
                    tempf2 = 2 * (V[j].x * V[j].x + V[j].z * V[j].z);
                    delta = tempf * tempf - 2 * tempf2
                        * (jk.x * jk.x + jk.y * jk.y - d_2);
                    if (delta < 0)
                    {
                        delta = 0;
                    }
                    delta = Mathf.Sqrt(delta);
                    t1 = (tempf + delta) / tempf2;
                    t2 = (tempf - delta) / tempf2;
                    t = t2;
                    if (Mathf.Abs(t1) < Mathf.Abs(t2))
                    {
                        t = t1;
                    }
                    if (t < collidetime)
                    {
                        pengball = true;
                        // pengball1 mirrors pengball for the caller.
                        pengball1 = pengball;
                        collidetime = t;
                        pid = k;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// 小球与拐点碰撞检测
        /// </summary>
        /// <param name="cornerlist_n_cornerposition"></param>
        /// <param name="cornerlist_n_cornervector1"></param>
        /// <param name="cornerlist_n_cornervector2"></param>
        /// <param name="j"></param>
        /// <param name="pengball"></param>
        /// <param name="pengball1"></param>
        /// <param name="pengcorner"></param>
        /// <param name="pid"></param>
        /// <param name="collidetime"></param>
        /// <param name="n"></param>
        /// <param name="cornerid"></param>
        /// <returns></returns>
        public bool DetectionCorner(Vector2 cornerlist_n_cornerposition,
            Vector2 cornerlist_n_cornervector1, Vector2 cornerlist_n_cornervector2,
            int j, Vector3[] position, Vector3[] V,
            ref bool pengball, ref bool pengball1, ref bool pengcorner, ref int pid, ref float collidetime, int n, ref int cornerid)
        {
            // Corner test on the predicted segment; unlike Corner it keeps the root of smaller
            // magnitude and leaves colliderorient unnormalized, which the sign tests below allow.
            corner = cornerlist_n_cornerposition;
            jcorner = new Vector2(corner.x - position[j].x, corner.y - position[j].z);
            if (jcorner.sqrMagnitude < 25 * d_2)
            {

                j1corner = new Vector2(corner.x - position[j + 1].x, corner.y - position[j + 1].z);
                jj1 = jcorner - j1corner;

                if (jj1.sqrMagnitude < eps)
                {
                    return false;
                }
                qiedian1 = new Vector2(-cornerlist_n_cornervector1.y, cornerlist_n_cornervector1.x).normalized * radius;
                qiedian2 = new Vector2(-cornerlist_n_cornervector2.y, cornerlist_n_cornervector2.x).normalized * radius;
                tempf = Mathf.Abs(CrossV22(jcorner, j1corner));
                juli = tempf * tempf / jj1.sqrMagnitude;
                m1 = Vector2.Dot(jcorner, jj1);
                m2 = Vector2.Dot(j1corner, jj1);
                if (m1 > 0 && m2 > 0)
                {
                    juli = j1corner.sqrMagnitude;
                }
                if (m1 < 0 && m2 < 0)
                {
                    juli = jcorner.sqrMagnitude;
                }

                // 直线与圆的碰撞点交点
                tempf = 2 * V[j].z * jcorner.y + 2 * V[j].x * jcorner.x;
                tempf2 = 2 * (V[j].x * V[j].x + V[j].z * V[j].z);
                delta = tempf * tempf - 2 * tempf2
                    * (jcorner.x * jcorner.x + jcorner.y * jcorner.y - r_2);
                if (delta >= 0)
                {

                    delta = Mathf.Sqrt(delta);
                    t1 = (tempf + delta) / tempf2;
                    t2 = (tempf - delta) / tempf2;
                    t = t2;
                    if (Mathf.Abs(t1) < Mathf.Abs(t2))
                        t = t1;
                    colliderorient = new Vector2(jcorner.x - t * V[j].x,
                        jcorner.y - t * V[j].z);
                    //判断球是不是和拐点同一条直线上（必须要加碰撞的速度）
                    if ((juli <= r_2 || Vector2.Dot(jcorner, j1corner) < 0) && Vector2.Dot(cornerlist_n_cornervector1, colliderorient) < 0 &&
                            Vector2.Dot(cornerlist_n_cornervector2, colliderorient) > 0)
                    {
                        if (t < collidetime)
                        {
                            // A corner hit clears the ball-hit flags and sets pengcorner; a later
                            // ball hit with smaller t sets them back.
                            pengball = false;
                            pengball1 = pengball;
                            pengcorner = true;
                            collidetime = t;
                            cornerid = n;
                        }
                    }
                }
            }
            return true;
        }
        public bool DetectionBoundary(Vector3[] position, Vector3[] V, int j, int n, Vector2 edgeList_n_P1, Vector2 edgeList_n_P2,
            ref bool pengball, ref bool pengball1, ref bool pengcorner, ref bool pengoutboundary, ref bool penginboundary, ref bool penginhole, ref int pid, ref float collidetime, ref int nid)
        {
            jj1 = new Vector2(position[j + 1].x - position[j].x,
                position[j + 1].z - position[j].z);
            if (jj1.sqrMagnitude < eps)
            {
                return false;
            }
            dian1 = edgeList_n_P1;
            dian2 = edgeList_n_P2;
            dian1dian2 = dian2 - dian1;
            jdian1 = new Vector2(dian1.x - position[j].x, dian1.y - position[j].z);
            jdian2 = new Vector2(dian2.x - position[j].x, dian2.y - position[j].z);
            qiedian = -new Vector2(dian1dian2.y, -dian1dian2.x).normalized * radius;
            qiediandian1 = jdian1 - qiedian;
            qiediandian2 = jdian2 - qiedian;
            j1dian1 = new Vector2(dian1.x - position[j + 1].x, dian1.y - position[j + 1].z);
            j1dian2 = new Vector2(dian2.x - position[j + 1].x, dian2.y - position[j + 1].z);
            tempf = Mathf.Abs(j1dian1.x * j1dian2.y - j1dian1.y * j1dian2.x);
            juli = tempf * tempf / dian1dian2.sqrMagnitude;
            // Same acceptance test as Boundary, applied to the segment start, with the line
            // distance from the segment end compared against r_2.
            if (CrossV22(jdian1, dian1dian2) < 0
               && qiediandian1.x * dian1dian2.y - qiediandian1.y * dian1dian2.x < 0
                   && (juli < 1f * r_2 || CrossV22(j1dian1, dian1dian2) > 0)
                   && V[j].x * qiediandian1.y - V[j].z * qiediandian1.x >= 0
                   && V[j].x * qiediandian2.y - V[j].z * qiediandian2.x <= 0)
            {
                // t = (distance − radius)/normal speed, with both the cross product and the dot
                // product divided by the edge length.
                t = (Mathf.Abs(jdian1.x * jdian2.y - jdian1.y * jdian2.x) / dian1dian2.magnitude - radius) / Mathf.Abs(Vector2.Dot(new Vector2(-dian1dian2.y, dian1dian2.x), new Vector2(V[j].x, V[j].z)) / dian1dian2.magnitude);
                if (t < collidetime)
                {
                    // The edge index classifies the hit: below 6 sets pengoutboundary, 6 to 17
                    // penginboundary, and 18 or more penginhole only when no ball, corner or
                    // cushion hit is flagged yet.
                    nid = n;
                    if (n < 6)
                    {
                        pengball = false;
                        pengball1 = pengball;
                        pengcorner = false;
                        pengoutboundary = true;
                        collidetime = t;
                        return false;
                    }
                    if (n >= 6 && n < 18)
                    {
                        pengball = false;
                        pengball1 = pengball;
                        pengcorner = false;
                        pengoutboundary = false;
                        penginboundary = true;
                        collidetime = t;
                        return false;
                    }
                    if (n >= 18 && !pengball && !pengcorner && !penginboundary && !pengoutboundary)
                    {
                        penginhole = true;
                        collidetime = t;
                        return false;
                    }
                }
            }
            // Reached when this call recorded nothing; every recorded hit, and a negligible
            // segment, return false instead.
            return true;
        }
        /// <summary>
        /// //求碰撞点
        /// </summary>
        /// <param name="position"></param>
        /// <param name="V"></param>
        /// <param name="W"></param>
        /// <param name="j"></param>
        /// <param name="ilast"></param>
        public void PengBall(Vector3[] position, Vector3[] V, Vector3[] W, Vector3 ballControllers_pid_PhysicsPosition, Vector3 ballControllers_pid_v, Vector3 ballControllers_pid_w,
            int j, ref int ilast, bool IsMyTurn, ref Vector2 afterballcoloredballline, ref float cosgama2, float AimAddition)//第一个碰撞后两球方向
        {
            //求碰撞速度和位移
            jk = new Vector2(ballControllers_pid_PhysicsPosition.x - position[j].x, ballControllers_pid_PhysicsPosition.z - position[j].z);
            // Recomputes the contact time with ball pid as in DetectionBall.
            tempf = 2 * V[j].z * jk.y + 2 * V[j].x * jk.x;
            tempf2 = 2 * (V[j].x * V[j].x + V[j].z * V[j].z);
            delta = tempf * tempf - 2 * tempf2
                    * (jk.x * jk.x + jk.y * jk.y - d_2);
            if (delta < 0)
                delta = 0;
            delta = Mathf.Sqrt(delta);
            t1 = (tempf + delta) / tempf2;
            t2 = (tempf - delta) / tempf2;
            t = t2;
            if (Mathf.Abs(t1) < Mathf.Abs(t2)) t = t1;
            colliderorient = new Vector2(jk.x - t * V[j].x, jk.y - t * V[j].z).normalized;
            // sinalpha holds the negated y of the normal, so v1n and v1t still come out as the
            // normal and tangential parts, matching BallCollide's values.
            cosalpha = colliderorient.x;
            sinalpha = -colliderorient.y;
            v1n = V[j].x * cosalpha - V[j].z * sinalpha;
            v1t = V[j].x * sinalpha + V[j].z * cosalpha;
            v2n = ballControllers_pid_v.x * cosalpha - ballControllers_pid_v.z * sinalpha;
            v2t = ballControllers_pid_v.x * sinalpha + ballControllers_pid_v.z * cosalpha;
            w1t = W[j].x * sinalpha + W[j].z * cosalpha;
            w2t = ballControllers_pid_w.x * sinalpha + ballControllers_pid_w.z * cosalpha;
            // getRandNow uses the next raw state without advancing the generator, so drawing the
            // guide leaves the sequence untouched.
            a = getRandNow(0.8f, 1f);
            vxiangt = v1t - v2t - 0.017444445f * radius * (W[j].y - ballControllers_pid_w.y);
            vxiangy = 0.017444445f * radius * (w1t - w2t);
            xishu1 = 0f;
            if (Mathf.Abs(vxiangt) > eps || Mathf.Abs(vxiangy) > eps)
            {
                xishu1 = -vxiangt / Mathf.Sqrt(vxiangy * vxiangy + vxiangt * vxiangt);
            }
            v1n1 = 0.5f * ((a + 1) * v2n - (a - 1) * v1n);
            v2n1 = 0.5f * ((a + 1) * v1n - (a - 1) * v2n);
            bianhua = 0;
            if (!PlayWithAi || IsMyTurn || RoomID == 1 || RoomID == 2)
            {
                bianhua = Mathf.Abs(Miu * (v1n1 - v1n));
                if (Mathf.Abs(Miu * (v1n1 - v1n)) > Mathf.Abs(vxiangt) * 2 / 7)
                {
                    bianhua = Mathf.Abs(vxiangt) * 2 / 7;
                }
            }
            v1t1 = v1t + bianhua * xishu1;
            v2t1 = v2t - bianhua * xishu1;
            
            //求碰撞后的两个球的行动轨迹
            ilast = j + 1;//还没落洞
            // position[ilast] becomes the contact point and position[ilast + 1] the end of the
            // guide segment, so the arrays need at least j + 3 entries.
            position[ilast] = new Vector3(position[j].x + V[j].x * t, 0f, position[j].z + V[j].z * t);
            // afterballwhiteballline and the ref afterballcoloredballline are the two post-impact
            // x–z velocities, rotated back with this method's sign convention.
            afterballwhiteballline.x = v1n1 * cosalpha + v1t1 * sinalpha;
            afterballwhiteballline.y = -v1n1 * sinalpha + v1t1 * cosalpha;
            afterballcoloredballline.x = v2n1 * cosalpha + v2t1 * sinalpha;
            afterballcoloredballline.y = -v2n1 * sinalpha + v2t1 * cosalpha;
            // cosgama is the cosine between the incoming velocity and the normal, 1 for a full
            // hit; its square drives the linear length formulas. With AimAddition 10, a full hit
            // gives cosgama2 = 6.2766 and singama2 = 2, and cosgama 0 gives the reverse; both are
            // floored at 0.1.
            cosgama = 1 * Mathf.Abs(Vector2.Dot(new Vector2(V[j].x, V[j].z), colliderorient) / V[j].magnitude);
            if (cosgama > 1) cosgama = 1f;
            float cosgama1 = cosgama * cosgama / 1;
            if (cosgama1 > 1) cosgama1 = 1;
            if (cosgama2 > 1) cosgama2 = 1;
            singama = Mathf.Sqrt(1 - cosgama * cosgama);
            float singama1 =  Mathf.Sqrt(1 - cosgama1 * cosgama1);
            cosgama2 = 4.2766f * cosgama1 + 0.3125f * (AimAddition - 10f) + 2f;
            if (cosgama2 < 0.1f) cosgama2 = 0.1f;
            float singama2 = 4.2766f * singama1 + 0.3125f * (AimAddition - 10f) + 2f;
            if (singama2 < 0.1f)  singama2 = 0.1f;
            // singama is forced to 1, so the guide segment is radius·singama2 long along
            // afterballwhiteballline.
            singama = 1f;
            position[ilast + 1] = position[ilast] + new Vector3(afterballwhiteballline.normalized.x * singama * radius * singama2, 0f, afterballwhiteballline.normalized.y * singama * radius * singama2);
        }
        //求碰撞后的两个球的行动轨迹
        public void PengCorner(Vector3[] position, Vector3[] V, Vector3[] W,
          Vector3 cornerlist_cornerid_cornerposition, int j, ref int ilast,float AimAddition)
        {
            // Guide for a corner bounce: contact time as in DetectionCorner, reflection as in
            // Corner with the full averaged friction and a peeked restitution, then a segment
            // radius·AimAddition/2 long, five radii for AimAddition 10.
            corner = cornerlist_cornerid_cornerposition;
            jcorner = new Vector2(corner.x - position[j].x, corner.y - position[j].z);
            tempf = 2 * V[j].z * jcorner.y + 2 * V[j].x * jcorner.x;
            tempf2 = 2 * (V[j].x * V[j].x + V[j].z * V[j].z);
            delta = tempf * tempf - 2 * tempf2 * (jcorner.x * jcorner.x + jcorner.y * jcorner.y - r_2);
            if (delta < 0)
            {
                delta = 0;
            }
            delta = Mathf.Sqrt(delta);
            t1 = (tempf + delta) / tempf2;
            t2 = (tempf - delta) / tempf2;
            t = t2;
            if (Mathf.Abs(t1) < Mathf.Abs(t2)) t = t1;
            colliderorient = new Vector2(jcorner.x - t * V[j].x, jcorner.y - t * V[j].z).normalized;
            cosalpha = colliderorient.x;
            sinalpha = colliderorient.y;
            v1n = V[j].x * cosalpha + V[j].z * sinalpha;
            v1t = -V[j].x * sinalpha + V[j].z * cosalpha;
            w1t = -W[j].x * sinalpha + W[j].z * cosalpha;
            energylostwall = getRandNow(0.9f, 1f);
            vxiangt = v1t - Mathf.Deg2Rad * radius * W[j].y;
            vxiangy = Mathf.Deg2Rad * radius * w1t;
            xishu1 = 0f;
            if (Mathf.Abs(vxiangt) > eps || Mathf.Abs(vxiangy) > eps)
            {
                xishu1 = -vxiangt / Mathf.Sqrt(vxiangy * vxiangy + vxiangt * vxiangt);
            }
            v1n1 = -energylostwall * v1n;
            miucorner = (miubian + miuinbian) / 2;
            bianhua = Mathf.Abs(miucorner * (v1n1 - v1n));
            if (Mathf.Abs(miucorner * (v1n1 - v1n)) > Mathf.Abs(vxiangt) * 2 / 7)
            {
                bianhua = Mathf.Abs(vxiangt) * 2 / 7;
            }
            v1t1 = v1t + bianhua * xishu1;
            afterboundaryline.x = v1n1 * cosalpha - v1t1 * sinalpha;
            afterboundaryline.y = v1n1 * sinalpha + v1t1 * cosalpha;
            ilast = j + 1;//还没落洞
            position[ilast] = new Vector3(position[j].x + V[j].x * t, 0f, position[j].z + V[j].z * t);
            cosgama = 1;
            position[ilast + 1] = position[ilast] + new Vector3(afterboundaryline.normalized.x * cosgama * radius * AimAddition / 2, 0f, afterboundaryline.normalized.y * cosgama * radius * AimAddition / 2);
        }
        /// <summary>
        /// 求碰撞的轨迹
        /// </summary>
        /// <param name="position"></param>
        /// <param name="V"></param>
        /// <param name="W"></param>
        /// <param name="edgeList_nid_P1"></param>
        /// <param name="edgeList_nid_P2"></param>
        /// <param name="j"></param>
        /// <param name="ilast"></param>
        /// <param name="nid"></param>
        /// <param name="AimAddition"></param>
        public void PengBoundary(Vector3[] position, Vector3[] V, Vector3[] W,
             Vector2  edgeList_nid_P1, Vector2 edgeList_nid_P2,
             int j, ref int ilast, int nid, float AimAddition)
        {
            // Nothing is written, and ilast stays as passed in, unless V[j] points between the
            // facing point's rays to the two edge end points.
            dian1 = edgeList_nid_P1;
            dian2 = edgeList_nid_P2;
            dian1dian2 = dian2 - dian1;
            qiedian = -new Vector2(dian1dian2.y, -dian1dian2.x).normalized * radius;
            jdian1 = new Vector2(dian1.x - position[j].x, dian1.y - position[j].z);
            jdian2 = new Vector2(dian2.x - position[j].x, dian2.y - position[j].z);
            qiediandian1 = jdian1 - qiedian;
            qiediandian2 = jdian2 - qiedian;
            if (V[j].x * qiediandian1.y - V[j].z * qiediandian1.x >= 0 && V[j].x * qiediandian2.y - V[j].z * qiediandian2.x <= 0)
            {
                sinalpha = dian1dian2.normalized.x;
                cosalpha = -dian1dian2.normalized.y;
                v1n = V[j].x * cosalpha + V[j].z * sinalpha;
                v1t = -V[j].x * sinalpha + V[j].z * cosalpha;
                w1t = -W[j].x * sinalpha + W[j].z * cosalpha;
                energylostwall = getRandNow(0.9f, 1f);
                vxiangt = v1t - Mathf.Deg2Rad * radius * W[j].y;
                vxiangy = Mathf.Deg2Rad * radius * w1t;
                xishu1 = 0f;
                if (Mathf.Abs(vxiangt) > eps || Mathf.Abs(vxiangy) > eps)
                {
                    xishu1 = -vxiangt / Mathf.Sqrt(vxiangy * vxiangy + vxiangt * vxiangt);
                }
                v1n1 = -energylostwall * v1n;
                float speedfactor = 1;
                if (Physics_Switch2)
                    speedfactor = 1 + Mathf.Abs(v1n) / 5000;
                // Edge indices below 6 use miubian and the rest miuinbian, matching the classes
                // set by DetectionBoundary.
                if (nid < 6)
                {
                    bianhua = Mathf.Abs(miubian * speedfactor * (v1n1 - v1n));
                    if (Mathf.Abs(miubian * speedfactor * (v1n1 - v1n)) > Mathf.Abs(vxiangt) * 2 / 7)
                    {
                        bianhua = Mathf.Abs(vxiangt) * 2 / 7;
                    }
                }
                else
                {
                    bianhua = Mathf.Abs(miuinbian * speedfactor * (v1n1 - v1n));
                    if (Mathf.Abs(miuinbian * speedfactor * (v1n1 - v1n)) > Mathf.Abs(vxiangt) * 2 / 7)
                    {
                        bianhua = Mathf.Abs(vxiangt) * 2 / 7;
                    }
                }
                v1t1 = v1t + bianhua * xishu1;
                afterboundaryline.x = v1n1 * cosalpha - v1t1 * sinalpha;//穿过胶边的方向和速度
                afterboundaryline.y = v1n1 * sinalpha + v1t1 * cosalpha;
                Vector2 boundarynormal = new Vector2(-dian1dian2.y, dian1dian2.x).normalized;//碰撞线所在线的方向，因为速度不可能是0，进而也不会同碰撞线平行，所以总会两两相交
                // h is the plain distance from the segment start to the edge line, so t is the
                // time to cover h − radius at the normal speed.
                h = Mathf.Abs(jdian1.x * jdian2.y - jdian1.y * jdian2.x) / dian1dian2.magnitude;
                t = (h - radius) / Mathf.Abs(boundarynormal.x * V[j].x + boundarynormal.y * V[j].z);//求碰撞点，比如撞到上面，y距离值不变，v值不变。
                ilast = j + 1;//还没落洞
                position[ilast] = new Vector3(position[j].x + V[j].x * t, 0f, position[j].z + V[j].z * t);
                cosgama = 1;
                // The guide length is radius·AimAddition/2, as in PengCorner.
                position[ilast + 1] = position[ilast] + new Vector3(afterboundaryline.normalized.x * cosgama * radius * AimAddition / 2, 0f, afterboundaryline.normalized.y * cosgama * radius * AimAddition / 2);
            }
        }
    #endregion

        #region 公共变量
        //对下面四个变化量的定义实施先同一，代码才好写
        //碰撞球目的地
        Vector3 vv;
        //碰撞球虚拟目的地
        Vector3 vnext;
        //碰撞球虚拟旋转量
        Vector3 wnext;
        /// <summary>
        /// These fields are scratch storage shared by all methods and overwritten on each call, so
        /// results are taken from ref parameters and arrays, except vtrack and wtrack.
        /// </summary>
        Vector3 vvnext;
        //碰撞球到下一帧时的直线
        Vector2 ballballnext;
        Vector2 dian1dian2;
        //碰撞球到边界两个角度的直线
        Vector2 dian1ball;
        Vector2 dian2ball;
        //虚拟碰撞球到边界两个角度的直线
        Vector2 dian1ballnext;
        Vector2 dian2ballnext;
        //边界的两个点到球的直线
        Vector2 balldian1;
        Vector2 ballnextdian1;
        //因为小球是有半径的，所以边界边向里面扩张半径，垂直方向的线，投影越长，更准确
        Vector2 qiedian;
        //碰撞球中心到扩张边距离
        Vector2 qiediandian1;
        Vector2 qiediandian2;
        //碰撞球中心到拐点
        Vector2 corner;
        Vector2 jcorner;
        //拐点到下一个球的中心
        Vector2 j1corner;
        //碰撞球的碰撞方向
        Vector2 jj1;
        //碰撞球与两个边界的撞击点
        Vector2 colliderorient;
        Vector2 qiedian1;
        Vector2 qiedian2;
        #endregion

        #region 重要变量
        #region 边界碰撞
        /// <summary>
        /// h and juli hold squared distances in most methods; in PengBoundary h is a plain
        /// distance.
        /// </summary>
        float h, juli;
        //球到边界的垂线方向
        float sinalpha, cosalpha;
        //圆心与两个锥体到边界点距离的向量内积，锥体是边界点的到圆心的延长的部分,m1 为碰撞球到直线的垂足，m2为传入的另一个点到直线的垂足
        float m1, m2;
        float nowjuli;
        //路上的碰撞时间
        float t;
        //碰撞球切线方向的速度和垂直切线方向的速度
        float vxiangt, vxiangy, bianhua;
        //碰撞法线和碰撞切线的速度
        float v1n, v1t;
        //边界法线和边界切线的旋转速度
        float w1n, w1t;
        //碰撞后法线和切线速度
        float v1n1, v1t1;
        float w1n1, w1t1;
        //碰撞系数
        float xishu1, xishu2;
        #endregion

        #region 拐点碰撞
        /// <summary>
        /// t1 and t2 are the two roots of a contact quadratic, delta its discriminant or, after
        /// solving, its square root, and cor is Corner's advance factor.
        /// </summary>
        float t1, t2, delta, cor;
        #endregion

        #region 全局静态变量
        /// <summary>
        /// energylostwall is the restitution drawn per cushion or corner bounce, and miucorner the
        /// corner friction coefficient.
        /// </summary>
        float miucorner, energylostwall;
        /// <summary>
        /// Outputs of Ontrack, kept between calls.
        /// </summary>
        public Vector3 vtrack;//进球引导线
        public Vector3 wtrack;
        #endregion

        #region 小球碰撞
        //碰撞球的速度，碰撞球在下一帧的碰撞前位置，
        Vector3 xiang21;//碰撞球与碰撞球碰撞时，碰撞球碰撞点指向碰撞球的方向
        Vector2 v12;
        Vector2 ball1ball1next;
        Vector2 ball2ball1;
        Vector2 ball2ball1next;//碰撞球的碰撞方向
        Vector2 ball2ball1rand;
        float QiuJuLi;
        /// <summary>
        /// BallCollide's per-axis jitter factors, 1 except for an overlapping pair on the first
        /// shot.
        /// </summary>
        float ax, ay;
        //首先求碰撞位置
        float CosAlpha;//碰撞球和碰撞球碰撞时，碰撞球碰撞点指向碰撞球的方向,可能会加误差
        float SinAlpha;
        float dist;
        //碰撞球和碰撞球的速度在切向速度方向上的值
        float v2n, v2t;
        //碰撞球和碰撞球的角速度在切向速度方向上的值
        float w2n, w2t;
        //改变后碰撞球和碰撞球的速度在切向速度方向上的值
        float v2n1, v2t1;
        float w2n1, w2t1;
        float a;//有个能量损失
        #endregion

        #region 碰撞检测
        /// <summary>
        /// jk runs from the moving center to the other ball, and j1k from that center's next
        /// position.
        /// </summary>
        Vector2 jk;
        Vector2 j1k;
        #endregion

        #region 边界碰撞求
        //边界的两个端点
        Vector2 dian1;
        Vector2 dian2;
        //碰撞球到现在碰撞边方向
        Vector2 jdian1;
        Vector2 jdian2;
        //碰撞球到下一帧碰撞边方向
        Vector2 j1dian1;
        Vector2 j1dian2;
        #endregion

        #region 碰撞轨迹
        Vector2 afterballwhiteballline;
        float cosgama;
        float singama;
        Vector2 afterboundaryline;
        #endregion
        #endregion
    }
}
