/*
 * A screen state that StateManager runs: StateUpdate once a frame, ShowIt on each GUI pass.
 */
namespace Assets.Code.Interfaces
{
	public interface IStateBase
	{
		void StateUpdate();
		void ShowIt();
	}
}
