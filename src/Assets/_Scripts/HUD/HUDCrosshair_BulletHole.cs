using UnityEngine;

public class HUDCrosshair_BulletHole : HUDCrosshair
{
	//--------------------------------------
	//- PUBLIC METHODS -
	//--------------------------------------
    public UISprite BulletHoleSprite;

	public override void Init() {
		// Do basic init logic
		base.Init();
		
		//Randomize rotation from -70 to 70
		float rot = Random.Range( -70f, 70f );
		gameObject.transform.Rotate( new Vector3( 0f, 0f, rot ) );
	}
	
	public override void Update() {
		// Fades over 0.5 s from the life of 1 set in InternalInit, then returns itself to the
		// pool.
		m_fLife -= Time.deltaTime * 2f;
		
		if( m_fLife > 0f ) {
            BulletHoleSprite.alpha = m_fLife;
		}
		else {
			// removes ourselves...I hate crosshair managers that need update
			m_CrosshairManager.RemoveCrosshair( this );
		}
	}
}
