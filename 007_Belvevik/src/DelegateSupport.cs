using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

/// <summary>
/// Calls methods of an object by name, as data-driven settings rows do, through delegates compiled
/// once per method and kept for methods of a registered shape (others are called through reflection): a shape is the
/// target type, the parameter types and the return type. Action types return nothing; for function
/// types the last type argument is the return type, as in Func.
/// </summary>
public static class DelegateSupport
{
	private static readonly HashSet<string> s_shapes = new HashSet<string>();
	private static readonly Dictionary<MethodInfo, Delegate> s_compiled = new Dictionary<MethodInfo, Delegate>();

	public static void RegisterActionType<TTarget, T1>()
	{
		Register(typeof(TTarget), typeof(void), typeof(T1));
	}

	public static void RegisterActionType<TTarget, T1, T2>()
	{
		Register(typeof(TTarget), typeof(void), typeof(T1), typeof(T2));
	}

	public static void RegisterActionType<TTarget, T1, T2, T3>()
	{
		Register(typeof(TTarget), typeof(void), typeof(T1), typeof(T2), typeof(T3));
	}

	public static void RegisterFunctionType<TTarget, TResult>()
	{
		Register(typeof(TTarget), typeof(TResult));
	}

	public static void RegisterFunctionType<TTarget, T1, TResult>()
	{
		Register(typeof(TTarget), typeof(TResult), typeof(T1));
	}

	/// <summary>
	/// Calls the public instance method functionName of target with the arguments (none when
	/// null) and returns its result (null for a method returning nothing). Throws when the target
	/// has no such method taking that many arguments.
	/// </summary>
	public static object InvokeStaticCompiledFunction(object target, string functionName, object[] arguments)
	{
		object[] args = arguments ?? new object[0];
		Type targetType = target.GetType();
		MethodInfo method = targetType.GetMethods(BindingFlags.Public | BindingFlags.Instance)
			.FirstOrDefault(m => m.Name == functionName && m.GetParameters().Length == args.Length);
		if (method == null)
		{
			throw new MissingMethodException(targetType.Name, functionName);
		}

		Delegate compiled;
		if (!s_compiled.TryGetValue(method, out compiled))
		{
			Type[] parameterTypes = method.GetParameters().Select(p => p.ParameterType).ToArray();
			if (!s_shapes.Contains(ShapeKey(method.DeclaringType, method.ReturnType, parameterTypes)))
			{
				// A shape not registered is called through reflection, without a compiled delegate.
				return method.Invoke(target, args);
			}

			// An open-instance delegate: the target is its first argument.
			Type[] delegateArguments = new[] { method.DeclaringType }.Concat(parameterTypes).ToArray();
			Type delegateType = method.ReturnType == typeof(void)
				? System.Linq.Expressions.Expression.GetActionType(delegateArguments)
				: System.Linq.Expressions.Expression.GetFuncType(delegateArguments.Concat(new[] { method.ReturnType }).ToArray());
			compiled = Delegate.CreateDelegate(delegateType, null, method);
			s_compiled[method] = compiled;
		}

		return compiled.DynamicInvoke(new[] { target }.Concat(args).ToArray());
	}

	private static void Register(Type target, Type result, params Type[] parameters)
	{
		s_shapes.Add(ShapeKey(target, result, parameters));
	}

	private static string ShapeKey(Type target, Type result, Type[] parameters)
	{
		return target.FullName + "(" + string.Join(",", parameters.Select(p => p.FullName).ToArray()) + ")" + result.FullName;
	}
}
