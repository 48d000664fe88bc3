// Plays Unity's part for src/Physics.cs: the fixed-step loop that the game's ball and table
// scripts run over a table, here a small one with one side pocket, on the real Physics.Instance
// and the Unity stand-in of stubs/.
using System;
using PHYSICS;
using UnityEngine;

Physics physics = Physics.Instance;
float radius = 1.5f, sleepv = 0.5f, sleepw = 10f, dt = 0.02f, aimAddition = 10f;
Time.fixedDeltaTime = dt;
physics.init1(false, true, false, false, 0, 0.05f, true);
physics.init2(0.2f, 0.1f, radius, radius * radius, 4 * radius * radius, 1, 980, 0.2f, sleepv, sleepw, sleepv * sleepv, sleepw * sleepw);
// Spin in degrees per second that a unit of friction gives in one step: dt · 180 / (0.4 · mass · radius · π).
physics.constantphy = dt * 180 / (0.4f * radius * 3.1415927f);
physics.rolldrag = 0.005f;
physics.rolldragy = 0.02f;
physics.slowrolldrag = 0.02f;
physics.slowrolldragy = 0.05f;

// Table 100 × 50 with a pocket in the top cushion between x 46 and 54. Each cushion runs with the
// table on its right; edgeId numbers them as DetectionBoundary reads them.
int[] edgeId = { 0, 1, 2, 3, 4, 6, 7, 18 };
Vector2[] edgeP1 = { new Vector2(100, 0), new Vector2(0, 0), new Vector2(0, 50), new Vector2(54, 50), new Vector2(100, 50), new Vector2(46, 50), new Vector2(54, 54), new Vector2(46, 52) };
Vector2[] edgeP2 = { new Vector2(0, 0), new Vector2(0, 50), new Vector2(46, 50), new Vector2(100, 50), new Vector2(100, 0), new Vector2(46, 54), new Vector2(54, 50), new Vector2(54, 52) };
// The pocket's jaw tips, each with the cushion that runs into it and the one that runs out.
Vector2[] tips = { new Vector2(46, 50), new Vector2(54, 50) };
Vector2[] tipIn = { new Vector2(1, 0), new Vector2(0, -1) };
Vector2[] tipOut = { new Vector2(0, 1), new Vector2(1, 0) };
Vector2[] mouth = { new Vector2(46, 50), new Vector2(46, 54), new Vector2(54, 50), new Vector2(54, 54) };
// Return track below the table: pocketed balls start at trackStart and leave round the bend.
Vector3 trackStart = new Vector3(0, 0, -31);
float xtrack = 89, ztrack = -10;

Ball[] balls =
{
    new Ball { name = "cue", position = new Vector3(40, 0, 10) },
    new Ball { name = "red", position = new Vector3(50, 0, 30) },
    new Ball { name = "blue", position = new Vector3(80, 0, 15) },
};
physics.setSeed(20261213);

// Aiming guide: the cue ball's path alone, recorded step by step, then the first hit along it.
Vector3 v = Vector3.zero, w = Vector3.zero;
// Shot reads the cue direction as (z, x): this aims along (10, 17), to meet the red ball from below.
physics.Shot(120, 0, 0, 0, new Vector2(17, 10), ref v, ref w, 0);
Ball ghost = new Ball { position = balls[0].position, v = v, w = w };
for (int i = 0; i < Ball.Steps; i++)
{
    Roll(ghost, i);
}
for (int j = 0; j + 1 < Ball.Steps; j++)
{
    bool pengball = false, pengball1 = false, pengcorner = false, pengout = false, pengin = false, penginhole = false;
    int pid = 0, cornerid = 0, nid = 0, ilast = 0;
    float collidetime = float.MaxValue;
    for (int k = 1; k < balls.Length; k++)
    {
        physics.DetectionBall(balls[k].position, ghost.positions, ghost.velocities, j, ref pengball, ref pengball1, ref pid, ref collidetime, k);
    }
    for (int n = 0; n < tips.Length; n++)
    {
        physics.DetectionCorner(tips[n], tipIn[n], tipOut[n], j, ghost.positions, ghost.velocities,
            ref pengball, ref pengball1, ref pengcorner, ref pid, ref collidetime, n, ref cornerid);
    }
    for (int n = 0; n < edgeId.Length; n++)
    {
        physics.DetectionBoundary(ghost.positions, ghost.velocities, j, edgeId[n], edgeP1[n], edgeP2[n],
            ref pengball, ref pengball1, ref pengcorner, ref pengout, ref pengin, ref penginhole, ref pid, ref collidetime, ref nid);
    }
    if (!pengball && !pengcorner && !pengout && !pengin && !penginhole)
    {
        continue;
    }
    Console.WriteLine($"guide: from {Show(ghost.positions[0])}");
    if (penginhole)
    {
        Console.WriteLine($"guide: into the pocket at {Show(ghost.positions[j] + ghost.velocities[j] * collidetime)}");
        break;
    }
    if (pengball)
    {
        Vector2 line = new Vector2(0, 0);
        float cosgama2 = 0;
        physics.PengBall(ghost.positions, ghost.velocities, ghost.spins, balls[pid].position, balls[pid].v, balls[pid].w, j, ref ilast, true, ref line, ref cosgama2, aimAddition);
        // The object ball's line, radius × cosgama2 long.
        line = line.normalized * radius * cosgama2;
        Console.WriteLine($"guide: {balls[pid].name} ball from {Show(balls[pid].position)} to {Show(balls[pid].position + new Vector3(line.x, 0, line.y))}");
    }
    else if (pengcorner)
    {
        physics.PengCorner(ghost.positions, ghost.velocities, ghost.spins, new Vector3(tips[cornerid].x, tips[cornerid].y, 0), j, ref ilast, aimAddition);
    }
    else
    {
        int e = Array.IndexOf(edgeId, nid);
        physics.PengBoundary(ghost.positions, ghost.velocities, ghost.spins, edgeP1[e], edgeP2[e], j, ref ilast, nid, aimAddition);
    }
    Console.WriteLine($"guide: cue ball hits at {Show(ghost.positions[ilast])}, then runs to {Show(ghost.positions[ilast + 1])}");
    break;
}

// The shot, then fixed steps until every ball rests.
balls[0].v = v;
balls[0].w = w;
int pocketed = 0, steps = 0;
while (steps < Ball.Steps && Array.Exists(balls, b => b.moving))
{
    foreach (Ball b in balls)
    {
        if (b.inhole > 0)
        {
            if (b.moving)
            {
                physics.Ontrack(xtrack, ztrack, b.inhole, b.position);
                b.position += physics.vtrack * dt;
                b.transform.Rotate(physics.wtrack * dt, Space.World);
                b.moving = b.position.x < xtrack || b.position.z <= ztrack;
            }
            continue;
        }
        bool pengball = false, pengb = false, pengj = false;
        int pid = 0;
        float collidetime = float.MaxValue;
        for (int k = 0; k < balls.Length; k++)
        {
            if (balls[k] != b && balls[k].inhole == 0)
            {
                physics.BallCollideDectection(b.position, b.v, balls[k].position, balls[k].v, balls[k].w, ref pengball, ref pid, ref collidetime, k);
            }
        }
        if (pengball)
        {
            physics.BallCollide(ref b.position, ref b.v, ref b.w, ref balls[pid].position, ref balls[pid].v, ref balls[pid].w, true, false);
        }
        for (int n = 0; n < edgeId.Length; n++)
        {
            if (edgeId[n] < 18)
            {
                physics.Boundary(edgeP1[n], edgeP2[n], edgeId[n] < 6, ref b.position, ref b.v, ref b.w, ref pengb);
            }
        }
        for (int n = 0; n < tips.Length; n++)
        {
            physics.Corner(ref b.v, ref b.w, ref b.position, tips[n], tipIn[n], tipOut[n], ref pengj);
        }
        Roll(b, steps);
        if (physics.InHole(mouth[0], mouth[1], mouth[2], mouth[3], b.position))
        {
            Console.WriteLine($"step {steps}: {b.name} ball pocketed at {Show(b.position)}");
            b.inhole = ++pocketed;
            b.position = trackStart;
            b.v = Vector3.zero;
            b.w = Vector3.zero;
        }
    }
    steps++;
}

Console.WriteLine($"all at rest after {steps} steps ({steps * dt:0.00} s)");
foreach (Ball b in balls)
{
    Console.WriteLine($"{b.name}: {Show(b.position)}{(b.inhole > 0 ? ", pocketed, off the return track" : "")}");
}
Console.WriteLine($"pocketed: {pocketed}, seed: {physics.getSeed()}");

void Roll(Ball b, int i)
{
    physics.NormalPhysics(ref b.position, ref b.v, ref b.w, b.transform, ref b.countTime, ref b.lastW, ref b.lastV, ref b.positions, ref b.velocities, ref b.spins, i);
    b.moving = b.v.sqrMagnitude > 0 || b.w.sqrMagnitude > 0;
}

static string Show(Vector3 p)
{
    return $"({p.x:0.00}, {p.z:0.00})";
}

// One ball as the game's ball script holds it, with its record of one entry a step.
class Ball
{
    public const int Steps = 3000;
    public string name;
    public Vector3 position, v, w;
    public Transform transform = new Transform();
    public int countTime;
    public Vector3[] lastW = new Vector3[3], lastV = new Vector3[3];
    public Vector3[] positions = new Vector3[Steps], velocities = new Vector3[Steps], spins = new Vector3[Steps];
    // 0 on the table, else its place on the return track.
    public int inhole;
    public bool moving = true;
}
