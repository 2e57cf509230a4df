namespace ZenriVia
{
}
