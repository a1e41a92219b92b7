using System.ComponentModel;
using System.Diagnostics.Contracts;
using System.Diagnostics.Tracing;
using System.Net.Http;
using System.Net.Http.Json;
using System.Numerics;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Web;
using System.Xml.Serialization;

namespace renvaZa.Scanner.MobileApp {
	public class Resource : _Microsoft.Android.Resource.Designer.ResourceConstant {
	}
}
