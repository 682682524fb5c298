// Replaces the Prime31 plug-ins: the scripts import their namespace and use nothing in it.
namespace Prime31
{
	class Placeholder { }
}
