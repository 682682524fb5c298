// Replaces the SimpleJSON library: the scripts import its namespace and use nothing in it.
namespace SimpleJSON
{
	class Placeholder { }
}
