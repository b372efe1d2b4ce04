/*
 * Holds a constructor plus Start and Update methods, all with empty bodies.
 */
namespace Game.SignIn
{
	class PressStartSignIn
	{
		public PressStartSignIn()
		{
		}

		public void Start()
		{
		}

		public void Update()
		{
		}
	}
}
