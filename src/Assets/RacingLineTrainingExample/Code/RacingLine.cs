// The racing line component a scene holds; BaseRacingLine adds it by the name "RacingLine".
public class RacingLine : BaseRacingLine
{
}
