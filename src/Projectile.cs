/*
 * Fires a copy of Bullet from this position every PauseTime + 1 frames while not held. A game
 * trigger holds it on enter and releases it on exit.
 */
using UnityEngine;

[AddComponentMenu("World Objects/Projectile")]
public class Projectile : Action
{
    public GameObject Bullet;
	public float BulletSpeed = 1;
	public Vector3 Direction;
	public int PauseTime = 10;
    public int BulletDisappearTime = -1;
	public bool IsHold = false;

	private int _shootTime; 

	void Start ()
	{
	
	}
	
	void Update ()
	{
        if (!IsHold)
        {
            _shootTime++;
            // Counts frames, not seconds: PauseTime 10 shoots on every 11th frame.
            if (_shootTime > PauseTime)
            {
                shootBullet();
                _shootTime = 0;
            }
        }
	}

    public void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawSphere(transform.position, .2f);
        Gizmos.DrawRay(transform.position, Vector3.Normalize(Direction));
    }

    public override void OnGameTriggerEnter(Trigger trigger)
    {
        IsHold = true;
    }

    public override void OnGameTriggerExit(Trigger trigger)
    {
        IsHold = false;
    }

	private void shootBullet()
	{
        GameObject bullet = (GameObject)Instantiate(Bullet);

        bullet.transform.position = transform.position;
        if(bullet.rigidbody != null)
        {
            // A zero Direction normalizes to zero, so the bullet gets no velocity.
            Vector3 velocity = Vector3.Normalize(Direction) * BulletSpeed;
            bullet.rigidbody.velocity = velocity;
        }

        // The default of -1 leaves the bullet's own KillSelf setting unchanged.
        if(BulletDisappearTime > 0)
        {
            KillSelf ks = bullet.GetComponent<KillSelf>();
            if(ks != null)
            {
                ks.KillTime = BulletDisappearTime;
            }
        }
	}
}
