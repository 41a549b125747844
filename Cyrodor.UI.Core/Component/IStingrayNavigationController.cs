/*
 * Stack of view controllers: push, insert, pop one, pop to a type or to the root, and replace the
 * root with a directional transition. Push variants keep a type unique or cap how many instances
 * of it are stacked.
 */
using System;

namespace Cyrodor.UI.Core.Component
{
	public interface IStingrayNavigationController
	{
		IStingrayViewController TopController { get; }

		void Insert(IStingrayViewController viewController, int insertIndexFromTopOfStack);

		bool IsAlreadyInStack(Type viewType);

		void Pop(bool animated);

		void PopTo(Type viewType, bool animated, bool excludeDest);

		void PopToRoot(bool animated);

		void Push(IStingrayViewController viewController, bool animated);

		void PushLimitInstances(Type viewType, IStingrayViewController viewController, int numberOfAllowedInstancesInStack, bool animated);

		void PushUnique(Type viewType, IStingrayViewController viewController, bool animated, bool replaceAnimated);

		void SetRoot(IStingrayViewController viewController, AnimationDirection direction);
	}
}
