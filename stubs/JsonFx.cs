// stand-in for the JsonFx package, which is not served here: both scripts import it and call nothing in it
namespace JsonFx.Json {
}
