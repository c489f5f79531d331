using UnityEngine;

public class SetGunAngle : MonoBehaviour {

	public RotateAroundScript tower;
	public RotateAroundScript gun;
	public bool TowerRotationInProcess;
	public bool GunRotationInProcess;

	// Use this for initialization
	void Start () {
		if (tower != null)
			tower.Rotate (0f);
		if (gun != null)
			gun.Rotate (0f);
	}
	
	// Update is called once per frame
	void Update () {
		if (tower != null)
			TowerRotationInProcess = tower.RotationInProcess;
		if (gun != null)
			GunRotationInProcess = gun.RotationInProcess;
	}

	public void Rotate(Vector3 angle){
		if (tower != null)
			tower.Rotate(angle.x);
		if (gun != null)
			gun.Rotate(angle.y);
	}

	//возвращает в углы наклона дула и башни для вектора, для башни, возвращает угол для оси Y, для дула возвращает угол дула к оси y
	public Vector3 GetGunAngle(Vector3 dir){
		Vector3 dir2 = dir;
		dir.y = 0f;
		dir = dir.normalized;
		float angle = Mathf.Acos(dir.x) * 180 / Mathf.PI;
		float angle2 = Mathf.Asin(dir.z) * 180 / Mathf.PI;
		float a = angle;
		if (angle2 < 0)
			a *= -1;

		//считаем угол дула
		dir = dir2;
		dir.x = 0f;
		dir = dir.normalized;
		angle = Mathf.Acos(dir.y) * 180 / Mathf.PI;
		float angleGun = 90f - angle;
		return new Vector3(a, angleGun);
	}
}
